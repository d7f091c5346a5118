/*
 * Builds or parses a group-join packet: the TeleBase header followed by the sender's user block,
 * the target user's block and one group block, each of fixed length. The sending constructor
 * appends the three blocks in that order, and the receiving one reads them back in the same order
 * starting at MsgHeaderLength, so any change to the order must be made in both constructors.
 */
namespace EasyMessenger.ClassLib
{
	/// <summary>
	/// 用于群组中控制插入该群组用户的类
	/// </summary>
	public class TeleAddGroup : TeleBase
	{
		private TeleUser m_From;
		private TeleUser m_To;
		private TeleGroupInfo m_GroupInfo;

		public TeleUser From
		{
			get
			{
				return m_From;
			}
		}

		public TeleUser To
		{
			get
			{
				return m_To;
			}
		}

		public TeleGroupInfo Group
		{
			get
			{
				return m_GroupInfo;
			}
		}

		//新建，发送
		public TeleAddGroup(TeleUser from, TeleUser to, TeleGroupInfo groupInfo) : base((byte)TeleFunctionType.AddGroup)
		{
			this.m_From=from;
			this.m_To=to;
			this.m_GroupInfo=groupInfo;

			AddInfoToBytes(m_From.InfoBytes,TeleUser.UserInfoLength);
			AddInfoToBytes(m_To.InfoBytes,TeleUser.UserInfoLength);
			AddInfoToBytes(m_GroupInfo.InfoBytes,TeleGroupInfo.GroupInfoLength);
		}
	
		//接收，分解
		public TeleAddGroup(byte[] bytes) : base(bytes)
		{
			int nIndex=TeleBase.MsgHeaderLength;

			//读取发送方TeleUser
			byte[] bytesFrom=GetInfoFromBytes(nIndex,TeleUser.UserInfoLength);
			this.m_From=new TeleUser(bytesFrom);
			nIndex+=TeleUser.UserInfoLength;

			//读取接受方TeleUser
			byte[] bytesTo=GetInfoFromBytes(nIndex,TeleUser.UserInfoLength);
			this.m_To=new TeleUser(bytesTo);
			nIndex+=TeleUser.UserInfoLength;
			
			//读取组群信息
			byte[] bytesGroup=GetInfoFromBytes(nIndex,TeleGroupInfo.GroupInfoLength);
			this.m_GroupInfo=new TeleGroupInfo(bytesGroup);
		}
	}
}
