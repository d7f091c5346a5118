/*
 * Listens on the file-transfer TCP port on its own thread, reads a four-step header from each
 * incoming connection and hands the connection over in a FileRecver through OnFileRecieving. Start
 * must come before Close, which sets the closing flag, closes the listening socket and aborts the
 * thread. Each header field must arrive in a single Receive into the shared buffer and is answered
 * with "OK".
 */
using System;
using System.Text;
using System.Net.Sockets;
using System.Threading;
using System.Net;
using System.Windows.Forms;
using System.IO;

namespace EasyMessenger.ClassLib
{
	internal class FileRecvManager
	{
		//管理接收文件的线程
		private Thread m_WaitFileThread;
		private bool m_IsClosing;
		private Socket m_ListenSock;                                      //用于侦听的Socket
		private UTF8Encoding m_UTF8 = new UTF8Encoding();                  //编码改为UTF8
		private byte[] m_DataBuff = null;                                  //缓冲区
		private int m_DataLen;                                            //每次传入数据的长度
		/// <summary>
		/// Called on the listening thread with a FileRecver that now owns the client socket.
		/// </summary>
		public FileRecvHandler OnFileRecieving = null;                    //有文件到来的事件

		public FileRecvManager()
		{
			m_DataLen = 0;
			// Every header field must fit in this 65535-byte buffer, since each is read with one
			// Receive.
			m_DataBuff = new byte[65535];
		}

		//启动接收文件线程
		public void Start()
		{
			m_IsClosing = false;
			m_WaitFileThread = new Thread(new ThreadStart(this.WaitFileThreadFun));
			m_WaitFileThread.Start();
		}

		//关闭接收文件线程
		public void Close()
		{
			m_IsClosing = true;
			m_ListenSock.Close();
			m_WaitFileThread.Abort();
		}

		//接收文件线程函数
		public void WaitFileThreadFun()
		{
			// Retries binding until it succeeds or Close is called, with no pause between
			// attempts, for example while another process still holds the port.
			while(!m_IsClosing)
			{
				try
				{
					m_ListenSock = new Socket(AddressFamily.InterNetwork,SocketType.Stream,ProtocolType.Tcp);
					m_ListenSock.Bind(new IPEndPoint(IPAddress.Any,ConstData.FileTransPort));
					m_ListenSock.Listen(5);
					break;
				}
				catch(Exception)
				{
					continue;
				}

			}
			while(!m_IsClosing)
			{
				// Blocks until a sender connects; Close makes it throw. Each handshake step below is
				// one Receive answered by "OK".
				Socket client = null;

				try
				{     
					client = m_ListenSock.Accept();

					//第一次发送文件，需要接收From，要求必须逐次接收用户信息
					Array.Clear(m_DataBuff,0,m_DataBuff.Length);
					m_DataLen = client.Receive(m_DataBuff, 0, m_DataBuff.Length, SocketFlags.None);
					User from;
					int fileCount;
					long totalSize;
					string totalNames;

					// The first field must be exactly one user-info block; any other length drops
					// the connection without a reply.
					if( m_DataLen==TeleUser.UserInfoLength )
					{
						TeleUser from_temp = new TeleUser(m_DataBuff);
						from=new User(from_temp.UserName,from_temp.IP,from_temp.FaceIndex,from_temp.UserDiscribe,from_temp.EMVersion,from_temp.RealIP,from_temp.FaceFileName);
						client.Send(m_UTF8.GetBytes("OK"));
					}
					else
					{
						client.Disconnect(false);
						client.Close();
						continue;
					}

					//接收文件个数
					Array.Clear(m_DataBuff,0,m_DataBuff.Length);
					m_DataLen = client.Receive(m_DataBuff, 0, m_DataBuff.Length, SocketFlags.None);
					// Zero bytes means the sender closed the connection, so it is dropped and the
					// loop waits for the next sender.
					if( m_DataLen>0 )
					{
						// A non-numeric count throws here, and the outer catch closes the connection.
						fileCount=Int32.Parse(m_UTF8.GetString(m_DataBuff,0,m_DataLen));
						client.Send(m_UTF8.GetBytes("OK"));
					}
					else
					{
						client.Disconnect(false);
						client.Close();
						continue;
					}

					//接收总文件大小
					Array.Clear(m_DataBuff,0,m_DataBuff.Length);
					m_DataLen = client.Receive(m_DataBuff, 0, m_DataBuff.Length, SocketFlags.None);
					if( m_DataLen>0 )
					{
						totalSize=Int64.Parse(m_UTF8.GetString(m_DataBuff,0,m_DataLen));
						client.Send(m_UTF8.GetBytes("OK"));
					}
					else
					{
						client.Disconnect(false);
						client.Close();
						continue;
					}

					//接收总文件名
					Array.Clear(m_DataBuff,0,m_DataBuff.Length);
					m_DataLen = client.Receive(m_DataBuff, 0, m_DataBuff.Length, SocketFlags.None);
					if( m_DataLen>0 )
					{
						// The file names are passed on as one string, unsplit.
						totalNames=m_UTF8.GetString(m_DataBuff,0,m_DataLen);
						client.Send(m_UTF8.GetBytes("OK"));
					}
					else
					{
						client.Disconnect(false);
						client.Close();
						continue;
					}

					//触发接收文件的事件
					if(OnFileRecieving!=null)
					{
						FileRecver fileRecver=new FileRecver(from,fileCount,totalSize,totalNames,client);
						//触发收到文件事件
						OnFileRecieving(fileRecver);
					}
				}
				catch(Exception)
				{
					// Any failure, including a bad number or Close interrupting Accept, closes
					// only this client; the loop then checks m_IsClosing.
					if(client!=null)
						client.Close();
				}
			}//end of while

			//关闭侦听套接字
			m_ListenSock.Close();	
		}//end of WaitFileThreadFun
	}//end of class
}//end of namespace
