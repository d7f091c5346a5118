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
		private System.Net.Sockets.UdpClient m_UdpClient;                    //用于接收广播的UDP无连接套接字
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
				// m_UdpClient is always null here, so the constructor never opens the socket. The first
				// Recv does it.
				if(m_UdpClient!=null)
				{
					m_UdpClient= new UdpClient(ConstData.UDPPort);
					m_UdpClient.JoinMulticastGroup(m_Addr);
				}
			}
			catch(Exception)
			{
				m_UdpClient=null;
			}
		}

		//析构函数
		~ RecvBC() 
		{
			if(m_UdpClient!=null)
				m_UdpClient.Close();
		}

		//接收广播
		public byte[] Recv()
		{
			try
			{
				if(m_UdpClient==null)
				{
					m_UdpClient= new UdpClient(ConstData.UDPPort);
					m_UdpClient.JoinMulticastGroup(m_Addr);
				}
				System.Net.IPEndPoint iep=null;
				// Blocks until a datagram arrives, and iep is filled with the sender's address.
				m_Message=m_UdpClient.Receive(ref iep);
				m_RemoteIP=iep.Address.ToString();
				return m_Message;
			}
			catch(Exception)
			{
				// After a failure the client is closed and dropped, so the next Recv binds the port
				// again and rejoins the group.
				if(m_UdpClient!=null)
					m_UdpClient.Close();
				m_UdpClient=null;
				return null;
			}
		}
	}
}
