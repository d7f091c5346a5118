/*
 * Builds or parses a presence packet: the header, the user's fixed-length block, then one 20-byte
 * slot per group ID. With a null list no slots are sent, and parsing then yields an empty list.
 */
using System;
using System.Text;
using System.Collections;

namespace EasyMessenger.ClassLib
{
	/// <summary>
	/// 用于在网络中传递上线信息的类
	/// </summary>
	public class TeleAlive : TeleBase
	{
		private TeleUser m_UserInfo;
		private ArrayList m_GroupIDList;

		public TeleUser UserInfo
		{
			get
			{
				return m_UserInfo;
			}
		}

		public ArrayList GroupIDList
		{
			get
			{
				return m_GroupIDList;
			}
		}

		private const int GroupIDLength=20;

		//新建，发送
		public TeleAlive(TeleUser user,ArrayList groupIDList) : base((byte)TeleFunctionType.Alive)
		{
			m_UserInfo=user;
			m_GroupIDList=groupIDList;
			
			AddInfoToBytes(user.InfoBytes,TeleUser.UserInfoLength);
			if(groupIDList!=null)
			{
				Encoding encoding=Encoding.UTF8;
				for(int i=0; i<groupIDList.Count; i++)
				{
					string id=(string)groupIDList[i];
					AddInfoToBytes(encoding.GetBytes(id),GroupIDLength);
				}
			}
		}
	
		//接收，分解
		public TeleAlive(byte[] bytes) : base(bytes)
		{
			//读取TeleUser
			int nIndex=TeleBase.MsgHeaderLength;
			byte[] bytesUser=GetInfoFromBytes(nIndex,TeleUser.UserInfoLength);
			m_UserInfo=new TeleUser(bytesUser);
			nIndex+=TeleUser.UserInfoLength;

			//读取自己所属的群组ID
			m_GroupIDList=new ArrayList();
			Encoding encoding=Encoding.UTF8;
			// Reads a slot only while 20 whole bytes remain, so trailing bytes shorter than a slot
			// are ignored; NUL characters at both ends of each ID are trimmed.
			for(;nIndex<=bytes.Length-GroupIDLength;nIndex+=GroupIDLength)
			{
				byte[] idBytes=GetInfoFromBytes(nIndex,GroupIDLength);
				string id=encoding.GetString(idBytes);
				string groupID=id.Trim(new char[]{'\0'});
				m_GroupIDList.Add(groupID);
			}
		}
	}
}
