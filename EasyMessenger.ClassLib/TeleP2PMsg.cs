/*
 * Builds or parses a point-to-point message packet: the header, then the sender's and receiver's
 * user blocks and one message block, each of fixed length. The sending constructor appends them in
 * that order and the receiving one reads them back from MsgHeaderLength in the same order, so both
 * must change together.
 */
namespace EasyMessenger.ClassLib
{
	/*
	 * 用于点对点传递消息的类
	 */
	public class TeleP2PMsg : TeleBase
	{
		private TeleUser m_From;			//本TeleP2PMsg的发送方信息
		private TeleUser m_To;				//本TeleP2PMsg的接收方信息
		private TeleMessage m_Msg;			//本TeleP2PMsg中包含的Msg信息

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
		public TeleMessage Msg
		{
			get
			{
				return m_Msg;
			}
		}

		//新建，发送
		public TeleP2PMsg(TeleUser from,TeleUser to,TeleMessage msg) : base((byte)TeleFunctionType.P2PMessage)
		{
			m_From=from;
			m_To=to;
			m_Msg=msg;

			AddInfoToBytes(m_From.InfoBytes,TeleUser.UserInfoLength);
			AddInfoToBytes(m_To.InfoBytes,TeleUser.UserInfoLength);
			AddInfoToBytes(m_Msg.InfoBytes,TeleMessage.MsgInfoLength);
		}
	
		//接收，分解
		public TeleP2PMsg(byte[] bytes) : base(bytes)
		{
			int nIndex=TeleBase.MsgHeaderLength;

			//读取发送方TeleUser
			byte[] bytesFrom=GetInfoFromBytes(nIndex,TeleUser.UserInfoLength);
			m_From=new TeleUser(bytesFrom);
			nIndex+=TeleUser.UserInfoLength;

			//读取接受方TeleUser
			byte[] bytesTo=GetInfoFromBytes(nIndex,TeleUser.UserInfoLength);
			m_To=new TeleUser(bytesTo);
			nIndex+=TeleUser.UserInfoLength;

			//读取TeleMessage
			byte[] bytesMsg=GetInfoFromBytes(nIndex,TeleMessage.MsgInfoLength);
			m_Msg=new TeleMessage(bytesMsg);
		}
	}
}
