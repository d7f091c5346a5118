/*
 * Converts a group between its fields and a fixed 1172-byte block made of 20 bytes of ID, 128 of
 * name and 1024 of description, each in UTF-8. The GroupInfo constructor encodes into the block,
 * while the byte-array constructor adopts the given array and decodes from it; InfoBytes returns
 * the block in either case.
 */
using System;
using System.Text;

namespace EasyMessenger.ClassLib
{
	/*
	 * 在网络中传递的群组信息类
	 */
	public class TeleGroupInfo
	{
		private string m_GroupID;
		private string m_GroupName;
		private string m_GroupDescribe;

		public string GroupID
		{
			get
			{
				return m_GroupID;
			}
		}

		public string GroupName
		{
			get
			{
				return m_GroupName;
			}
		}

		public string GroupDescribe
		{
			get
			{
				return m_GroupDescribe;
			}
		}

		public byte[] InfoBytes
		{
			get
			{
				return m_InfoBytes;
			}
		}

		private byte[] m_InfoBytes=new byte[GroupInfoLength];

		private const int GroupIDLength=20;
		private const int GroupNameLength=128;
		private const int GroupDescribeLength=1024;
		public const int GroupInfoLength=GroupIDLength+GroupNameLength+GroupDescribeLength;

		//获取通过网络传来的群组信息
		public TeleGroupInfo(byte[] infoBytes)
		{
			// The given array replaces the preallocated one without copying, and it must hold at
			// least GroupInfoLength bytes.
			m_InfoBytes=infoBytes;
			decodeGroupInfo();
		}

		//将自己的群组信息编码用于网络传输
		public TeleGroupInfo(GroupInfo groupInfo)
		{
			this.m_GroupID=groupInfo.GroupID;
			this.m_GroupName=groupInfo.GroupName;
			this.m_GroupDescribe=groupInfo.GroupDescribe;

			encodeGroupInfo();
		}

		//将群组信息编码到网络传输的字节流中
		private void encodeGroupInfo()
		{
			int nIndex=0;

			//将信息转换为字节流存储
			Array.Clear(m_InfoBytes,0,m_InfoBytes.Length);

			Encoding encoding=Encoding.UTF8;
			//群组编号
			byte[] bytes=encoding.GetBytes(this.m_GroupID);
			// Each field is copied byte by byte, cut at its width or padded with zeros; for
			// example, a 128-byte name holds 42 three-byte UTF-8 characters. All three strings
			// must be non-null, since GetBytes throws on null.
			for(int i=0; i<GroupIDLength; i++) 
			{
				if(i<bytes.Length)
					InfoBytes[nIndex++]=bytes[i];
				else
					InfoBytes[nIndex++]=0;
			}
			//群组名称
			bytes=encoding.GetBytes(this.m_GroupName);
			for(int i=0; i<GroupNameLength; i++) 
			{
				if(i<bytes.Length)
					InfoBytes[nIndex++]=bytes[i];
				else
					InfoBytes[nIndex++]=0;
			}
			//描述信息
			bytes=encoding.GetBytes(this.m_GroupDescribe);
			for(int i=0; i<GroupDescribeLength; i++) 
			{
				if(i<bytes.Length)
					InfoBytes[nIndex++]=bytes[i];
				else
					InfoBytes[nIndex++]=0;
			}
		}

		//将网络传输的字节流解码成群组信息
		private void decodeGroupInfo()
		{
			Encoding encoding=Encoding.UTF8;
			int nIndex=0;

			m_GroupID=encoding.GetString(m_InfoBytes,nIndex,GroupIDLength);
			// Trim drops the zero padding at the end and any NULs at the start.
			m_GroupID=m_GroupID.Trim(new char[]{'\0'});
			nIndex+=GroupIDLength;

			m_GroupName=encoding.GetString(m_InfoBytes,nIndex,GroupNameLength);
			m_GroupName=m_GroupName.Trim(new char[]{'\0'});
			nIndex+=GroupNameLength;

			m_GroupDescribe=encoding.GetString(m_InfoBytes,nIndex,GroupDescribeLength);
			m_GroupDescribe=m_GroupDescribe.Trim(new char[]{'\0'});
		}
	}
}
