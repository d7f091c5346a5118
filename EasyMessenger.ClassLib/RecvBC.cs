using System;
using System.Net.Sockets;
using System.Net;
using System.Windows.Forms;

namespace EasyMessenger.ClassLib
{
	/// <summary>
	/// Listens for multicast presence packets on the configured UDP group and port.
	/// </summary>
	public class RecvBC
	{
		private System.Net.IPAddress m_Addr=IPAddress.Parse(ConstData.UDPIP);
		private byte[] m_Message;                                             //接收的字节流
		private System.Net.Sockets.UdpClient s;                    //用于接收广播的UDP无连接套接字
		private string m_RemoteIP=String.Empty;

		public string RemoteIP
		{
			get
			{
				return m_RemoteIP;
			}
		}
		
		//构造函数
		public RecvBC()
		{
			try
			{
				// s is always null here, so the constructor never opens the socket. The first Recv
				// does it.
				if(s!=null)
				{
					s= new UdpClient(ConstData.UDPPort);
					s.JoinMulticastGroup(m_Addr);
				}
			}
			catch(Exception)
			{
				s=null;
			}
		}

		//析构函数
		~ RecvBC() 
		{
			if(s!=null)
				s.Close();
		}

		//接收广播
		public byte[] Recv()
		{
			try
			{
				if(s==null)
				{
					s= new UdpClient(ConstData.UDPPort);
					s.JoinMulticastGroup(m_Addr);
				}
				System.Net.IPEndPoint iep=null;
				// Blocks until a datagram arrives, and iep is filled with the sender's address.
				m_Message=s.Receive(ref iep);
				m_RemoteIP=iep.Address.ToString();
				return m_Message;
			}
			catch(Exception)
			{
				// After a failure the client is closed and dropped, so the next Recv binds the port
				// again and rejoins the group.
				if(s!=null)
					s.Close();
				s=null;
				return null;
			}
		}
	}
}
