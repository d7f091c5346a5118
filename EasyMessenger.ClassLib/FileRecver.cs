/*
 * Receives the files announced in one incoming transfer over a socket that is already past its
 * header handshake. Until Start is called, a one-second timer sends "Wait" to the sender; Start
 * stops it and runs the receive on a new thread. For each file it reads a relative path and a
 * size, each answered with "OK", writes the content under SaveFolder and answers "OK" again when
 * the file is not empty. It then fires FileRecvFinished, or on any error records Exp and fires
 * FileRecvCancelled, and in both cases closes the socket through Stop. The events run on the timer
 * or receive thread, not on the caller's.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Windows.Forms;


namespace EasyMessenger.ClassLib
{
	/// <summary>
	/// 为用户提供文件下载信息的类
	/// </summary>
	public class FileRecver
	{
		private User m_From;                          //要接收的文件的发送者
		private int m_FileCount;                      //文件个数
		private long m_TotalSize;                     //文件总大小
		private string m_FileNames;                   //文件名合集
		private Socket m_WorkSock;                    //用于通讯的套接字
		/// <summary>
		/// Must be set before Start; a null folder makes the first Path.Combine throw and the
		/// transfer is cancelled.
		/// </summary>
		private string m_SaveFolder;                  //保存路径

		/// <summary>
		/// 1-based while receiving, so the first file is 1; 0 means receiving has not started.
		/// </summary>
		private int m_CurFileIndex;                   //当前接收文件的索引
		/// <summary>
		/// Updated after each chunk, so together with CurFileSize it gives the progress of the
		/// current file; both are reset at the start of every file.
		/// </summary>
		private long m_CurRecvedLen;                  //当前已接收的字节数
		private long m_CurFileSize;                   //当前文件大小
		private string m_CurFileName;                 //当前文件名
		private byte[] m_DataBuff = null;             //缓冲区
		private int m_DataLen;                        //每次传入数据的长度
		private Exception m_Exp;                      //初始化接收线程出错时向上级传递的Exception
		private System.Timers.Timer m_HealthCheckTimer;        //心跳计时器

		public FileRecvHandler FileRecvFinished;      //接收完成时触发的事件
		public FileRecvHandler FileRecvCancelled;     //接收取消时触发的事件            


		public int CurFileIndex
		{
			get
			{
				return m_CurFileIndex;
			}
		}
	
		public long CurRecvedLen
		{
			get
			{
				return m_CurRecvedLen;
			}
		}

		public long CurFileSize
		{
			get
			{
				return m_CurFileSize;
			}
		}

		public string CurFileName
		{
			get
			{
				return m_CurFileName;
			}
		}
		
		public User From
		{
			get
			{
				return m_From;
			}
		}

		public int FileCount
		{
			get
			{
				return m_FileCount;
			}
		}

		public long TotalSize
		{
			get
			{
				return m_TotalSize;
			}
		}

		public string FileNames
		{
			get
			{
				return m_FileNames;
			}
		}

		public Socket WorkSock
		{
			get
			{
				return m_WorkSock;
			}
		}

		public string SaveFolder
		{
			get
			{
				return m_SaveFolder;
			}
			set
			{
				m_SaveFolder=value;
			}
		}
		
		public Exception Exp
		{
			get
			{
				return m_Exp;
			}
		}

		private UTF8Encoding m_UTF8 = new UTF8Encoding();                  //编码改为UTF8

		public FileRecver(User from,int fileCount,long totalSize,string fileNames,Socket workSock)
		{
			//初始化字段
			m_From=from;
			m_FileCount=fileCount;
			m_TotalSize=totalSize;
			m_FileNames=fileNames;
			m_WorkSock=workSock;
			m_CurFileIndex=0;
			m_CurRecvedLen=0;
			m_CurFileSize=0;
			m_CurFileName=String.Empty;
			m_DataLen = 0;
			m_DataBuff = new byte[65535];
		
			//启动心跳计时器
			m_HealthCheckTimer = new System.Timers.Timer();
			m_HealthCheckTimer.Interval = 1000;
			m_HealthCheckTimer.Elapsed += new System.Timers.ElapsedEventHandler(m_HealthCheckTimer_Elapsed);
			// The timer starts here in the constructor, so "Wait" goes out every 1000 ms from
			// creation until Start or Stop.
			m_HealthCheckTimer.Enabled = true;
			m_HealthCheckTimer.Start();
		}

		private void m_HealthCheckTimer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
		{
			try
			{
				// Runs on a thread-pool thread; a failed send cancels the transfer and fires
				// FileRecvCancelled from that thread.
				m_WorkSock.Send(m_UTF8.GetBytes("Wait"));
			}
			catch(Exception exp)
			{
				m_Exp=exp;
				this.Stop();
				if(this.FileRecvCancelled!=null)
				{
					this.FileRecvCancelled(this);
				}
			}
		}

		//开始接收文件
		public void Start()
		{
			//停止心跳计时器
			m_HealthCheckTimer.Stop();			
			//启动线程进行文件接收
			Thread recvThread = new Thread(new ThreadStart(this.StartThreadFun));
			recvThread.Start();
		}

		//接收线程函数
		private void StartThreadFun()
		{
			try
			{
				//发送本地已准备好
				m_WorkSock.Send(m_UTF8.GetBytes("OK"));

				// The first OK answers the waiting sender; the files then arrive one by one, each
				// through the same exchange.
				for(int i=0; i<m_FileCount; i++)
				{
					string fileName=string.Empty;
					long fileSize=0;

					//设置当前接收文件的属性
					m_CurFileIndex=i+1;
					m_CurRecvedLen=0;
					m_CurFileSize=0;

					//接收文件的相对路径
					Array.Clear(m_DataBuff,0,m_DataBuff.Length);
					m_DataLen=m_WorkSock.Receive(m_DataBuff,0,m_DataBuff.Length,SocketFlags.None);
					AssertRecvedData();
					// The received text is taken as a path relative to SaveFolder, and
					// Path.Combine returns it unchanged if it is rooted; IsUnderFolder then
					// rejects anything that resolves outside the folder, which ends the whole
					// transfer.
					fileName=Path.Combine(m_SaveFolder,m_UTF8.GetString(m_DataBuff,0,m_DataLen));
					if( !IsUnderFolder(m_SaveFolder,fileName) )
					{
						throw new IOException("文件路径超出保存目录");
					}
					//发送OK
					m_WorkSock.Send(m_UTF8.GetBytes("OK"));
					// CurFileName keeps the path as sent, not the combined local path.
					m_CurFileName=m_UTF8.GetString(m_DataBuff,0,m_DataLen);

					//接收文件大小
					Array.Clear(m_DataBuff,0,m_DataBuff.Length);
					m_DataLen=m_WorkSock.Receive(m_DataBuff,0,m_DataBuff.Length,SocketFlags.None);
					AssertRecvedData();
					// A size that is not a number throws here and cancels the transfer.
					fileSize=long.Parse(m_UTF8.GetString(m_DataBuff,0,m_DataLen));
					m_WorkSock.Send(m_UTF8.GetBytes("OK"));
					m_CurFileSize=fileSize;

					/*如果文件夹不存在，则创建*/
					string sName=fileName.Remove(fileName.LastIndexOf(Path.DirectorySeparatorChar));
					if( !Directory.Exists(sName) )
					{
						Directory.CreateDirectory(sName);
					}

					//创建文件
					FileStream fWrite=new FileStream(fileName,FileMode.Create,FileAccess.Write,FileShare.ReadWrite);

					long recvedLen=0;

					try
					{
						//接收文件
						if( fileSize!=0 )
						{
							while(recvedLen<fileSize)
							{
								Array.Clear(m_DataBuff,0,m_DataBuff.Length);
								// Each chunk is at most 65535 bytes; the loop ends when the
								// running total reaches the announced size.
								m_DataLen=m_WorkSock.Receive(m_DataBuff,0,m_DataBuff.Length,SocketFlags.None);
								//如果接收数据长度为0，说明连接关闭
								if( m_DataLen==0 )
								{
									// Zero bytes means the sender closed early; the assert throws,
									// and the partly written file is closed by the finally below
									// and left on disk.
									AssertRecvedData();
								}
								recvedLen+=m_DataLen;

								fWrite.Write(m_DataBuff,0,m_DataLen);

								//更新已接收的字节数
								m_CurRecvedLen=recvedLen;
							}
							//发送OK表示接收文件完成
							m_WorkSock.Send(m_UTF8.GetBytes("OK"));
						}
					}
					finally
					{
						//关闭文件流
						fWrite.Close();
					}
				}//end of for
				//触发接收文件完成事件
				if(FileRecvFinished!=null)
				{
					// Fired on the receive thread after every file is written; the finally still
					// calls Stop and closes the socket.
					FileRecvFinished(this);
				}
			}//end of try
			catch(Exception exp)
			{
				m_Exp=exp;
				if(FileRecvCancelled!=null)
				{
					FileRecvCancelled(this);
				}
			}
			finally
			{
				Stop();
			}

		}

		private void AssertRecvedData()
		{
			// Turns a zero-length read, which means the peer closed the connection, into a
			// SocketException so the outer catch cancels the transfer.
			if(m_DataLen==0)
				throw new SocketException();
		}

		//判断路径是否位于保存目录之内
		private static bool IsUnderFolder(string folder,string path)
		{
			// An empty folder stands for the current directory, and the trailing separator stops a
			// sibling such as C:\Recv2 from matching C:\Recv. Example: C:\Recv with
			// C:\Recv\..\x.txt resolves to C:\x.txt and fails. The comparison ignores case.
			string baseFull=Path.GetFullPath(folder.Length==0 ? "." : folder);
			if( !baseFull.EndsWith(Path.DirectorySeparatorChar.ToString()) )
				baseFull+=Path.DirectorySeparatorChar;
			string full=Path.GetFullPath(path);
			return full.StartsWith(baseFull,StringComparison.OrdinalIgnoreCase);
		}

		//终止文件接收线程
		public void Stop()
		{
			try
			{	
				// Errors are swallowed so Stop can run more than once, from the timer handler, the
				// receive thread's finally or a caller.
				m_HealthCheckTimer.Stop();
				//断开连接，关闭套接字                                          
				if(m_WorkSock!=null)
				{
					m_WorkSock.Shutdown(SocketShutdown.Both);
					m_WorkSock.Close();
				}
			}
			catch(Exception)
			{
			}
		}
	}
}
