/*
 * Runs the messenger's network traffic. Outgoing packets are queued by the public send methods and
 * by heartbeats, and a send thread passes them to a SendBC instance. It then forwards their bytes
 * to a TCP sender, which delivers peer-addressed packets straight to the recipient and all others
 * to the configured server. Incoming UDP datagrams and accepted peer TCP connections both land in
 * one receive list, which a handler thread drains and dispatches by packet type to keep the
 * online-user list and raise events. Another thread holds a long-lived TCP connection to the
 * server and replays what it reads through a SendBC sender. Queued items are only sent once Start
 * has launched the threads, and Close sets the stop event before waking the workers.
 */
using System;
using System.Collections;
using System.Net.Sockets;
using System.Net;
using System.Threading;
using System.Windows.Forms;
using System.Timers;

namespace EasyMessenger.ClassLib
{
	public class MessegeManager
	{
		#region Fields
		/// <summary>
		/// This user's own record; RefreshUser and AddUser overwrite its RealIP when a packet
		/// carrying this user's IP is processed.
		/// </summary>
		User m_Me=null;
		/// <summary>
		/// Outgoing TeleBase objects, appended by Add2UDPSendList and drained in order by
		/// UDPSendThreadFun, always under SyncRoot.
		/// </summary>
		ArrayList m_UDPSendList=null;
		/// <summary>
		/// RecievedPackageInfo items from both UDPRecieveThreadFun and P2PRecieveThreadFun, drained
		/// in batches by UDPHandlerThreadFun.
		/// </summary>
		ArrayList m_UDPRecieveList=null;
		/// <summary>
		/// Raw packet bytes, not TeleBase objects; every packet the UDP send thread handles without
		/// error is copied here for TCPSendThreadFun.
		/// </summary>
		ArrayList m_TCPSendList=null;
		ArrayList m_TCPRecieveList=null;
		/// <summary>
		/// Fires AliveMe; the interval starts at 1000 ms and is stretched on each tick by
		/// KeepAliveTimer_Elapsed.
		/// </summary>
		System.Timers.Timer m_KeepAliveTimer=null;
		
		/// <summary>
		/// The send and receive handles are auto-reset, so one Set wakes one waiting thread and
		/// rearms itself; the stop handle is manual-reset so it stays signalled for every loop that
		/// polls it with WaitOne(0).
		/// </summary>
		EventWaitHandle m_UDPSendEvent=null;
		EventWaitHandle m_UDPRecvEvent=null;
		EventWaitHandle m_TCPSendEvent=null;
		EventWaitHandle m_TCPRecvEvent=null;
		EventWaitHandle m_StopEvent=null;

		/// <summary>
		/// Online users, matched by IP in FindUser; entries are refreshed in place by heartbeats
		/// and logins and pruned by the refresh timer.
		/// </summary>
		ArrayList m_UserList=null;
		
		System.Timers.Timer m_RefreshUserListTimer=null;
		
		Thread	m_UdpSendThread=null;
		Thread	m_UdpRecvThread=null;
		Thread	m_UdpHandlerThread=null;
		
		Thread m_ServerSendThread=null;
		Thread m_ServerRecvThread=null;
		Thread m_P2PRecvThread=null;
		Thread m_TcpHandlerThread=null;
		
		AutoReplyInfo m_AutoReply=null;

		public User MyInfo
		{
			get
			{
				return m_Me;
			}
			set
			{
				m_Me=value;
			}
		}

		public AutoReplyInfo	AutoReply
		{
			get
			{
				return m_AutoReply;
			}
			set
			{
				m_AutoReply=value;
			}
		}
		#endregion

		#region Events
		public UserHandler							OnUserLogin;
		public UserHandler	                        OnUserLogoff;
		public UserHandler	                        OnUserInfoUpdated;
        public MessageHandler	                    OnMessageRecieved;
		public MessageSentFailedHandler				OnMessageSentFailed;
		public GroupAddedHandler					OnGroupAdded;
		#endregion

		/// <summary>
		/// Server address used as the default TCP destination and as the only accepted source for
		/// system messages; TCPRecieveThreadFun rereads it from DataManager before each connection
		/// attempt.
		/// </summary>
		string udpServer=String.Empty;
		public MessegeManager(User myInfo)
		{
			// Timers are created stopped here, and threads are created only in Start, so
			// constructing the manager sends nothing.
			m_Me=myInfo;
			udpServer=DataManager.GetUDPServer();
			m_AutoReply=new AutoReplyInfo(false,String.Empty);

			m_UDPSendList=new ArrayList();
			m_UDPRecieveList=new ArrayList();
			m_TCPSendList=new ArrayList();
			m_TCPRecieveList=new ArrayList();

			m_UserList=new ArrayList();

			m_KeepAliveTimer=new System.Timers.Timer();
			// The first heartbeat goes out about one second after Start; later ticks lengthen the
			// interval.
			m_KeepAliveTimer.Interval=1000;
			m_KeepAliveTimer.Elapsed+=new ElapsedEventHandler(KeepAliveTimer_Elapsed);

			m_UDPSendEvent=new EventWaitHandle(false,EventResetMode.AutoReset);
			m_UDPRecvEvent=new EventWaitHandle(false,EventResetMode.AutoReset);
			m_TCPSendEvent=new EventWaitHandle(false,EventResetMode.AutoReset);
			m_TCPRecvEvent=new EventWaitHandle(false,EventResetMode.AutoReset);
			m_StopEvent=new EventWaitHandle(false,EventResetMode.ManualReset);

			m_RefreshUserListTimer=new System.Timers.Timer();
			m_RefreshUserListTimer.Elapsed+=new ElapsedEventHandler(m_RefreshUserListTimer_Elapsed);
			m_RefreshUserListTimer.Interval=ConstData.RefreshInterval;
		}

		#region Methods
		/// <summary>
		/// 开始启动消息管理器
		/// </summary>
		public void Start()
		{
			// Clearing every handle lets Start run again after Close, which leaves the stop event
			// set and may leave work events signalled.
			m_UDPSendEvent.Reset();
			m_UDPRecvEvent.Reset();
			m_TCPSendEvent.Reset();
			m_TCPRecvEvent.Reset();
			m_StopEvent.Reset();

			m_UdpSendThread=new Thread(new ThreadStart(UDPSendThreadFun));
			// Three threads are started this way: this UDP sender and the two handler threads
			// below. All three are foreground, and each returns once the stop event is set and its
			// wait handle is signalled, as Close does.
			m_UdpSendThread.Start();

			m_UdpRecvThread=new Thread(new ThreadStart(UDPRecieveThreadFun));
			// The receive threads block in Recv, Receive or Accept and only check the stop event
			// between calls, so they are marked background to avoid keeping the process alive.
			m_UdpRecvThread.IsBackground=true;
			m_UdpRecvThread.Start();

			m_UdpHandlerThread=new Thread(new ThreadStart(UDPHandlerThreadFun));
			m_UdpHandlerThread.Start();

			m_ServerSendThread=new Thread(new ThreadStart(TCPSendThreadFun));
			m_ServerSendThread.Start();

			m_ServerRecvThread=new Thread(new ThreadStart(TCPRecieveThreadFun));
			m_ServerRecvThread.IsBackground=true;
			m_ServerRecvThread.Start();

			m_P2PRecvThread=new Thread(new ThreadStart(P2PRecieveThreadFun));
			m_P2PRecvThread.IsBackground=true;
			m_P2PRecvThread.Start();

			m_TcpHandlerThread=new Thread(new ThreadStart(TCPHandlerThreadFun));
			m_TcpHandlerThread.Start();

			m_RefreshUserListTimer.Start();
			m_KeepAliveTimer.Start();

			// Login only queues the packet and signals the send event, so it works even though the
			// send thread may not yet be waiting.
			Login();
		}

		/// <summary>
		/// 关闭消息管理器
		/// </summary>
		public void Close()
		{
			// The stop event is set first so that each worker, once woken by the Set calls below,
			// finishes its current batch and then exits on its next stop check.
			m_StopEvent.Set();

			// Queued after stop is set. The UDP send thread drains the entire list after waking
			// before it polls the stop event again, so the logoff still goes out if that thread is
			// waiting.
			Logoff();

			if(m_UdpRecvThread!=null)
			{
				m_UdpRecvThread=null;
			}
			m_KeepAliveTimer.Stop();

			// Setting each work event releases a thread blocked in WaitOne; nulling the references
			// does not wait for the threads to end.
			m_UDPSendEvent.Set();
			if(m_UdpSendThread!=null)
			{
				m_UdpSendThread=null;
			}
			
			m_UDPRecvEvent.Set();
			if(m_UdpHandlerThread!=null)
			{
				m_UdpHandlerThread=null;
			}
			
			m_TCPSendEvent.Set();
			if(m_ServerSendThread!=null)
			{
				m_ServerSendThread=null;
			}

			m_TCPRecvEvent.Set();
			if(m_TcpHandlerThread!=null)
			{
				m_TcpHandlerThread=null;
			}

			m_RefreshUserListTimer.Stop();
			m_RefreshUserListTimer.Close();
		}

		/// <summary>
		/// 发送各种类型信息
		/// </summary>
		/// <param name="message">message类型的消息</param>
		public void SendMessage(EMMessage message)
		{
			TeleUser fromUser=new TeleUser(m_Me);
			TeleUser toUser=null;
			TeleMessage tm=null;
			
			switch(message.Type)
			{
				//发送点到点消息
				case MessageType.P2PMessage:
				{
					// Only person-to-person messages require the recipient to be online; a
					// recipient is online when the user list holds an entry with the same IP.
					// Other types are queued without a check.
					if(this.FindUser(message.To)==null)
					{
						throw new Exception("对不起,该用户目前不在线!");
					}
					toUser=new TeleUser(message.To);
					tm=new TeleMessage(message.MsgFont,message.FontColor,message.MsgContent);
					TeleP2PMsg tmt=new TeleP2PMsg(fromUser,toUser,tm);

					Add2UDPSendList(tmt);
				}
					break;
					//发送组消息
				case MessageType.GroupMessage:
				{
					tm=new TeleMessage(message.MsgFont,message.FontColor,message.MsgContent);
					TeleGroupMsg tmt=new TeleGroupMsg(fromUser,message.GroupID,tm);

					Add2UDPSendList(tmt);
				}
					break;
					//发送自动回复信息
				case MessageType.AutoReplyMessage:
				{
					toUser=new TeleUser(message.To);
					tm=new TeleMessage(message.MsgFont,message.FontColor,message.MsgContent);
					TeleAutoReplyMsg tmt=new TeleAutoReplyMsg(fromUser,toUser,tm);
	
					Add2UDPSendList(tmt);
				}
					break;
					//发送添加组信息
				case MessageType.AddGroup:
				{
					toUser=new TeleUser(message.To);
					TeleGroupInfo tgInfo=new TeleGroupInfo(message.Group);
					TeleAddGroup	tag=new TeleAddGroup(fromUser,toUser,tgInfo);
					
					Add2UDPSendList(tag);
				}
					break;
				case MessageType.RequestFaceFile:
				{
					toUser=new TeleUser(message.To);
					TeleFaceRequestMsg tfr=new TeleFaceRequestMsg(fromUser,toUser);
					
					Add2UDPSendList(tfr);
				}
					break;
				// Types without a case are silently dropped.
				default:
					break;
			}
		}

		private void Login()
		{
			TeleUser tUser=new TeleUser(m_Me);

			TeleLogin tLogin=new TeleLogin(tUser);

			Add2UDPSendList(tLogin);
		}

		private void Logoff()
		{
			TeleUser tUser=new TeleUser(m_Me);

			TeleLogoff tLogoff=new TeleLogoff(tUser);

			Add2UDPSendList(tLogoff);
		}

		private void KeepAliveTimer_Elapsed(object sender, ElapsedEventArgs e)
		{
			AliveMe();

            // 逐步调整keepalive时间间隔
			if(m_KeepAliveTimer.Interval<ConstData.AliveInterval)
			{
				// With a 1000 ms start the interval becomes 11000, 21000 and so on, and stops
				// growing once it is no longer below ConstData.AliveInterval, so it can end
				// slightly above that value.
				m_KeepAliveTimer.Interval+=10000;
			}
		}

		/// <summary>
		/// Builds a heartbeat listing the IDs of groups whose join flag is set; a null group list
		/// yields an empty ID list, not an error.
		/// </summary>
		public void AliveMe()
		{
			TeleUser tUser=new TeleUser(m_Me);

			ArrayList groupIDList=DataManager.GetGroupList();
			ArrayList temp=new ArrayList();

			if(groupIDList!=null)
			{
				foreach(GroupInfo item in groupIDList)
				{
					if(item.GroupJoinFlag)
					{
						temp.Add(item.GroupID);
					}
				}
			}
			
			TeleAlive tAlive=new TeleAlive(tUser,temp);

			Add2UDPSendList(tAlive);
		}

		public void QuitGroup(GroupInfo groupInfo)
		{
			// The sender is a synthetic user carrying this user's own IP. TeleGroupMsgHandler
			// drops group messages whose sender IP is this user's, so the quit notice is not shown
			// back here.
			EMMessage message=new EMMessage(MessageType.GroupMessage,
								new User("系统消息",m_Me.IP,0,String.Empty,ConstData.EMVersion,"0.0.0.0",String.Empty),
								null,
								groupInfo.GroupID,
								new System.Drawing.Font("SimSun", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0),
								System.Drawing.Color.Blue,
								String.Format("[ {0} ] 退出了 [ {1} ] 讨论组!",DataManager.GetUserInfo().UserName,groupInfo.GroupName));
			
			this.SendMessage(message);

			// A fresh heartbeat follows so peers receive the current joined-group list alongside
			// the notice.
			this.AliveMe();
		}
		
		/// <summary>
		/// 向UDP发送列表中添加数据
		/// </summary>
		/// <param name="tele">udp消息</param>
		private void Add2UDPSendList(TeleBase tele)
		{
			// Appending under the lock and then signalling means several adds can collapse into
			// one wake-up; nothing is lost because the send thread drains the whole list each
			// time.
			lock(m_UDPSendList.SyncRoot)
			{
				m_UDPSendList.Add(tele);
			}
			
			m_UDPSendEvent.Set();
		}

		#region UDP线程
		private void UDPSendThreadFun()
		{
			// One sender instance is reused for the life of the thread.
			SendBC udpsend=new SendBC();
			
			while(true)
			{
				// Stop is polled before waiting; after Close's Set wakes the thread it drains the
				// list once more and returns on the next pass.
				if(m_StopEvent.WaitOne(0,false))
				{
					return;
				}
				
				m_UDPSendEvent.WaitOne();
				
				// The lock is held through the whole drain, network sends included, so
				// Add2UDPSendList callers block until the batch finishes.
				lock(m_UDPSendList.SyncRoot)
				{
					TeleBase	tBase;
					byte[] udpBytes;
					while(m_UDPSendList.Count>0)
					{
						tBase=(TeleBase)m_UDPSendList[0];
						udpBytes=tBase.Bytes;
						m_UDPSendList.RemoveAt(0);
						
						try
						{
							// Person-to-person, auto-reply and face-request packets skip the
							// SendBC send and travel only over TCP to the recipient; all other
							// types go both ways.
							if(!(tBase is TeleP2PMsg) && !(tBase is TeleAutoReplyMsg) && !(tBase is TeleFaceRequestMsg))
							{
								udpsend.Send(udpBytes);
							}
							
							// Inside the try, so if the SendBC send throws, the packet is not
							// forwarded to TCP and the failure handler runs instead.
							Add2TCPSendList(udpBytes);
						}
						catch(Exception e)
						{
							MessageSentFailedHandler(e,tBase);
						}
					}
				}
			}
		}

		/// <summary>
		/// 向TCP发送队列中添加数据
		/// </summary>
		/// <param name="udpMsg"></param>
		private void Add2TCPSendList(byte[] udpMsg)
		{
			lock(m_TCPSendList.SyncRoot)
			{
				m_TCPSendList.Add(udpMsg);
			}

			m_TCPSendEvent.Set();
		}
		
		/// <summary>
		/// 未收到回复的数据处理程序
		/// </summary>
		/// <param name="e"></param>
		/// <param name="tele"></param>
		private void MessageSentFailedHandler(Exception e,TeleBase tele)
		{
			// Nothing is built when no subscriber exists. Only person-to-person, group and
			// auto-reply packets are rebuilt into EMMessage; any other type, face requests
			// included, returns without raising the event.
			if(OnMessageSentFailed!=null)
			{	
				EMMessage message;

				// The casts below rely on the caller passing the matching subclass object;
				// TCPSendThreadFun re-parses person-to-person and auto-reply bytes into their
				// subclasses for this reason.
				switch((TeleFunctionType)tele.TeleType)
				{
					case TeleFunctionType.P2PMessage:
					{
						TeleP2PMsg tdpm=(TeleP2PMsg)tele;
						message=new EMMessage(MessageType.P2PMessage,
												User.FromTeleUser(tdpm.From), 
												User.FromTeleUser(tdpm.To),
												String.Empty,
												tdpm.Msg.MsgFont,
												tdpm.Msg.FontColor,
												tdpm.Msg.MsgContent);
					}
						break;
					case TeleFunctionType.GroupMessage:
					{
						TeleGroupMsg tgm=(TeleGroupMsg)tele;
						message=new EMMessage(MessageType.GroupMessage,
												User.FromTeleUser(tgm.From), 
												null,
												tgm.GroupID,
												tgm.Msg.MsgFont,
												tgm.Msg.FontColor,
												tgm.Msg.MsgContent);
					}
						break;
					case TeleFunctionType.AutoReplyMessage:
					{
						TeleAutoReplyMsg tarm=(TeleAutoReplyMsg)tele;
						message=new EMMessage(MessageType.AutoReplyMessage,
												User.FromTeleUser(tarm.From), 
												User.FromTeleUser(tarm.To),
												String.Empty,
												tarm.Msg.MsgFont,
												tarm.Msg.FontColor,
												tarm.Msg.MsgContent);
					}
						break;
					default:
						return;
				}

				OnMessageSentFailed(e,message);
			}
		}
		#endregion

		#region UDP Receive Thread
		/// <summary>
		/// UDP接收线程执行函数
		/// </summary>
		private void UDPRecieveThreadFun()
		{
			RecvBC udprecv=new RecvBC();
			
			while(true)
			{
            	if(m_StopEvent.WaitOne(0,false))
            	{
                	return;
            	}
            	
	            byte[]	rbytes=udprecv.Recv();
	            string	remoteIP=udprecv.RemoteIP;
	
    	        if(rbytes!=null)
        	    {
            	    // Datagrams shorter than the header are dropped because TeleBase could not
            	    // read a type from them.
            	    if(rbytes.Length>=TeleBase.MsgHeaderLength)
                	{
                    	lock(m_UDPRecieveList.SyncRoot)
	                    {
    		                    RecievedPackageInfo rpInfo=new RecievedPackageInfo(remoteIP,rbytes);
        		                m_UDPRecieveList.Add(rpInfo);
            		    }
                
                	    m_UDPRecvEvent.Set();
                	}
            	}
			}
		}

		private void TCPSendThreadFun()
		{
			while(true)
			{
				if(m_StopEvent.WaitOne(0,false))
				{
					return;
				}

				// Stop is only noticed after a wake-up, which Close provides by setting this
				// event.
				m_TCPSendEvent.WaitOne();

				ArrayList tcpBytesList=null;
				
				lock(m_TCPSendList.SyncRoot)
				{
					// Taking a copy and clearing the shared list inside the lock lets sockets be
					// opened outside it, so Add2TCPSendList is never blocked by network I/O.
					tcpBytesList=(ArrayList)m_TCPSendList.Clone();
					m_TCPSendList.Clear();
					m_TCPSendList.TrimToSize();
				}
				
				while(tcpBytesList.Count>0)
				{
					byte[] udpMsg=(byte[])tcpBytesList[0];
					tcpBytesList.RemoveAt(0);
					
					// A plain TeleBase parse is enough to read the type; person-to-person and
					// auto-reply packets are then re-parsed so a failure can be cast in
					// MessageSentFailedHandler.
					TeleBase tele=new TeleBase(udpMsg);
					TeleFunctionType tft=(TeleFunctionType)tele.TeleType;
					
					bool p2p=false;
					// Defaults to the server; peer-addressed types replace it with the recipient's
					// RealIP and switch the port to P2PMsgPort.
					string ipAddr=udpServer;
					Socket tcpSendSocket=null;
					try
					{
						if(tft==TeleFunctionType.P2PMessage)
						{
							TeleP2PMsg tp2pm=new TeleP2PMsg(udpMsg);
							tele=tp2pm;
							ipAddr=tp2pm.To.RealIP;
							p2p=true;
						}
						else if(tft==TeleFunctionType.AutoReplyMessage)
						{
							TeleAutoReplyMsg tarm=new TeleAutoReplyMsg(udpMsg);
							tele=tarm;
							ipAddr=tarm.To.RealIP;
							p2p=true;
						}
						else if(tft==TeleFunctionType.FaceFileRequest)
						{
							TeleFaceRequestMsg tfrm=new TeleFaceRequestMsg(udpMsg);
							ipAddr=tfrm.To.RealIP;
							p2p=true;
						}
						
						// An empty address, such as when no server is configured, skips the send
						// without reporting a failure.
						if(ipAddr!=String.Empty)
						{
							tcpSendSocket=new Socket(AddressFamily.InterNetwork,SocketType.Stream,ProtocolType.Tcp);
							IPEndPoint tcpEndPoint;
							
							if(p2p)
							{
								tcpEndPoint=new IPEndPoint(IPAddress.Parse(ipAddr),ConstData.P2PMsgPort);
							}
							else
							{
								tcpEndPoint=new IPEndPoint(IPAddress.Parse(ipAddr),ConstData.ServerMsgPort);
							}
							
							// Each packet uses its own connection: connect, send, then shut down,
							// which is the end-of-data signal P2PRecieveThreadFun reads until.
							tcpSendSocket.Connect(tcpEndPoint);
							tcpSendSocket.Send(udpMsg);
							tcpSendSocket.Shutdown(SocketShutdown.Both);
						}
					}
					catch(Exception e)
					{
						//点对点消息发送失败时通知上层, 发往服务器的失败不通知
						if(p2p)
						{
							MessageSentFailedHandler(e,tele);
						}
					}
					finally
					{
						if(tcpSendSocket!=null)
						{
							tcpSendSocket.Close();
						}
					}
				}
			}
			
		}

		private void TCPRecieveThreadFun()
		{
			byte[] buffer=new byte[65535];
			
			while(true)
			{
				// Reread on every pass, so a CHANGE_SERVER_IP system message takes effect at the
				// next reconnect.
				udpServer=DataManager.GetUDPServer();
				
				if(udpServer!=String.Empty)
				{
					SendBC udpRecvBC=new SendBC();
					Socket socket=new Socket(AddressFamily.InterNetwork,SocketType.Stream,ProtocolType.Tcp);
					
					try
					{
						socket.Connect(udpServer,ConstData.ServerRecvPort);
						
						TeleUser tu=new TeleUser(DataManager.GetUserInfo());
						
						// This user's info bytes are sent first on each new connection before any
						// data is read.
						socket.Send(tu.InfoBytes);
						
						while(true)
						{
							// Receive throws after 600000 ms (ten minutes) without data, which
							// drops into the catch and leads to a reconnect.
							socket.ReceiveTimeout=600000;
							int size=socket.Receive(buffer);
							
							if(size==0)
							{
								socket.Shutdown(SocketShutdown.Both);
								socket.Close();
								// A zero-byte read means the server closed the connection;
								// throwing routes it through the catch and reconnect path.
								throw new Exception();
							}
							
							// A read of header length or less is discarded. Each read is treated
							// as one whole packet, so its size is whatever this Receive returned.
							if(size>TeleBase.MsgHeaderLength)
							{
								byte[] udpBytes=new byte[size];
								Array.Copy(buffer,udpBytes,size);

								udpRecvBC.Send(udpBytes);

								//系统消息只在从服务器收到时处理
								if(new TeleBase(udpBytes).TeleType==(byte)TeleFunctionType.SystemMessage)
								{
									// The server address is passed as the source, so
									// TeleSystemMsgHandler's address check passes for packets read
									// here.
									TeleSystemMsgHandler(new RecievedPackageInfo(udpServer,udpBytes));
								}
							}
						}
					}
					catch(Exception)
					{
						if(socket!=null)
						{
							try
							{
								socket.Shutdown(SocketShutdown.Both);
							}
							catch(Exception)
							{
							}
							socket.Close();
						}
					}
					finally
					{
						socket=null;
					}
				}
				
				// Waits between attempts for as many seconds as the current clock second: at 12
				// seconds past the minute it waits 12000 ms, at second 0 it retries at once; the
				// wait ends early if the stop event is set.
				if(m_StopEvent.WaitOne(DateTime.Now.Second*1000,false))
				{
					return;
				}
			}
		}

		private void P2PRecieveThreadFun()
		{
			try
			{
				Socket socket=new Socket(AddressFamily.InterNetwork,SocketType.Stream,ProtocolType.Tcp);
				IPEndPoint ep=new IPEndPoint(IPAddress.Any,ConstData.P2PMsgPort);
				socket.Bind(ep);
				// Backlog of 10 pending connections.
				socket.Listen(10);

				byte[] recvBuffer=new byte[65535];

				while(true)
				{
					Socket acceptSocket=null;
					try
					{
						acceptSocket=socket.Accept();

						// The stop event is checked only after a connection arrives, so an idle
						// listener keeps blocking in Accept; the background flag keeps that from
						// holding the process open.
						if(m_StopEvent.WaitOne(0,false))
							break;

						//发送方发完即关闭连接, 所以一直读到连接关闭
						int bufferSize=0,size;
						while((size=acceptSocket.Receive(recvBuffer,bufferSize,65535-bufferSize,SocketFlags.None))>0)
						{
							bufferSize+=size;
						}

						// Unlike the UDP path, no minimum length is checked here, so even an empty
						// read is queued and parsed.
						byte[] bytesData=new byte[bufferSize];
						Array.Copy(recvBuffer,bytesData,bufferSize);

						// The socket's peer address is recorded so handlers can fill in a RealIP
						// the packet leaves empty.
						string ipAddr=((IPEndPoint)acceptSocket.RemoteEndPoint).Address.ToString();
						lock(m_UDPRecieveList.SyncRoot)
						{
							RecievedPackageInfo rpInfo=new RecievedPackageInfo(ipAddr,bytesData);
							m_UDPRecieveList.Add(rpInfo);
						}
						
						m_UDPRecvEvent.Set();

						acceptSocket.Close();
						acceptSocket=null;
					}
					catch(Exception)
					{
						if(acceptSocket!=null)
						{
							acceptSocket.Close();
						}
					}
				}
			}
			catch(Exception)
			{
			}
		}

		#endregion
		
		#region
		/// <summary>
		/// UDP数据处理线程执行函数
		/// </summary>
		private void UDPHandlerThreadFun()
		{
			while(true)
			{
				if(m_StopEvent.WaitOne(0,false))
				{
					return;
				}
				
				m_UDPRecvEvent.WaitOne();

				// The lists are swapped under the lock and processed outside it, so receivers can
				// keep adding while handlers run on this thread.
				ArrayList udpMsgList=new ArrayList();
				lock(m_UDPRecieveList.SyncRoot)
				{
					udpMsgList=(ArrayList)m_UDPRecieveList.Clone();
					m_UDPRecieveList.Clear();
				}

				while(udpMsgList.Count>0)
				{
					RecievedPackageInfo rpInfo=(RecievedPackageInfo)udpMsgList[0];
					udpMsgList.RemoveAt(0);
					
					TeleBase tb=new TeleBase(rpInfo.DataBytes);
					
					// The handlers, and the events they raise, all run on this thread.
					switch((TeleFunctionType)tb.TeleType)
					{
						case TeleFunctionType.Login:
							TeleLoginHandler(rpInfo);
							break;
						case TeleFunctionType.Logoff:
							TeleLogoffHandler(rpInfo);
							break;
						case TeleFunctionType.Alive:
							TeleAliveHandler(rpInfo);
							break;
						case TeleFunctionType.P2PMessage:
							TeleP2PMsgHandler(rpInfo);
							break;
						case TeleFunctionType.GroupMessage:
							TeleGroupMsgHandler(rpInfo);
							break;
						case TeleFunctionType.AutoReplyMessage:
							TeleAutoReplyMsgHandler(rpInfo);
							break;
						case TeleFunctionType.AddGroup:
							TeleAddGroupHandler(rpInfo);
							break;
						case TeleFunctionType.SystemMessage:
							TeleSystemMsgHandler(rpInfo);
							break;
						case TeleFunctionType.FaceFileRequest:
							TeleFaceFileRequestHandler(rpInfo);
							break;
						default:
							break;
					}
				}
			}
		}
		#endregion
		
		#region
		private void TCPHandlerThreadFun()
		{
		}
		#endregion
		#endregion

		#region Private Function
		private void TeleFaceFileRequestHandler(RecievedPackageInfo rpInfo)
		{
			TeleFaceRequestMsg tfrm=new TeleFaceRequestMsg(rpInfo.DataBytes);
			User fromUser=User.FromTeleUser(tfrm.From);
			// An empty RealIP in the packet is replaced by the address the packet came from; the
			// other handlers below do the same.
			if(fromUser.RealIP==String.Empty)
			{
				fromUser.RealIP=rpInfo.RemoteIP;
			}

			User toUser=User.FromTeleUser(tfrm.To);
			if(toUser.IP==m_Me.IP)
			{
				// The list entry replaces the parsed sender so the reply uses the stored record;
				// requests from users not in the list are ignored.
				fromUser=FindUser(fromUser);
				if(fromUser==null)
				{
					return;
				}

				// 如果是头像更换，就发送过去
				if(m_Me.FaceFileName!=String.Empty)
				{
					// The face image is sent only if a file named by FaceFileName exists under a
					// ReceivedImages folder beside the executable.
					String filepath=System.IO.Path.Combine(System.Windows.Forms.Application.StartupPath,"ReceivedImages");
					
					filepath=System.IO.Path.Combine(filepath,m_Me.FaceFileName);
					
					if(System.IO.File.Exists(filepath))
					{
						ImageSender sender=new ImageSender(m_Me,fromUser,filepath);
						sender.Send();
					}
				}
			}
		}

		private void TeleSystemMsgHandler(RecievedPackageInfo rpInfo)
		{
			//只接受来自消息服务器的系统消息
			if(rpInfo.RemoteIP!=udpServer)
			{
				return;
			}

			TeleSystemMsg tsmsg=new TeleSystemMsg(rpInfo.DataBytes);
			
			string msg=tsmsg.Msg.MsgContent;			
			// Commands are space-separated words with the first one case-insensitive. Consecutive
			// spaces yield empty tokens, so with two spaces after the flag the second token, and
			// the stored address, is empty.
			string[] msgContent=msg.Split(' ');
			
			if(msgContent.Length>0)
			{
				string firstFlag=msgContent[0].Trim().ToUpper();
				switch (firstFlag)
				{
					case "CHANGE_SERVER_IP":
					{
						if(msgContent.Length>=2)
						{
							string newServerIP=msgContent[1].Trim();
							
							// Only the stored setting changes here; the udpServer field follows
							// when TCPRecieveThreadFun next reads it.
							DataManager.SetUDPServer(newServerIP);
						}
					}
						break;
					
					default:
						break;
				}
			}
		}
		

		#region
		/// <summary>
		/// 登陆处理函数
		/// </summary>
		/// <param name="rpInfo"></param>
		private void TeleLoginHandler(RecievedPackageInfo rpInfo)
		{
			TeleLogin tLogin=new TeleLogin(rpInfo.DataBytes);
			
			User  newUser=User.FromTeleUser(tLogin.UserInfo);
			
			if(newUser.RealIP==String.Empty)
			{
				newUser.RealIP=rpInfo.RemoteIP;
			}
			
			// Lookup and add-or-refresh happen under one lock so two packets for the same IP
			// cannot both add an entry.
			lock(m_UserList.SyncRoot)
			{
				User oldUser=FindUser(newUser);
				if(oldUser!=null)
				{
					RefreshUser(oldUser,newUser);
				}
				else
				{
					AddUser(newUser);
				}
			}
		}
		#endregion

		#region
		/// <summary>
		/// 注销处理函数
		/// </summary>
		/// <param name="rpInfo"></param>
		private void TeleLogoffHandler(RecievedPackageInfo rpInfo)
		{
			TeleLogoff tLogoff=new TeleLogoff(rpInfo.DataBytes);

			User logoffUser=User.FromTeleUser(tLogoff.UserInfo);

			if(logoffUser.RealIP==String.Empty)
			{
				logoffUser.RealIP=rpInfo.RemoteIP;
			}

			lock(m_UserList.SyncRoot)
			{
				//由于退出和刷新异步进行，为防止退出消息在刷新消息之后发出的情况，所以再次检测
				User oldUser=FindUser(logoffUser);
				if(oldUser!=null)
				{
					RemoveUser(oldUser);
				}
			}
		}
		#endregion

		#region
		/// <summary>
		/// 心跳处理函数
		/// </summary>
		/// <param name="rpInfo"></param>
		private void TeleAliveHandler(RecievedPackageInfo rpInfo)
		{
			TeleAlive tAlive=new TeleAlive(rpInfo.DataBytes);
			User newUser=User.FromTeleUser(tAlive.UserInfo);
			
			if(newUser.RealIP==String.Empty)
			{
				newUser.RealIP=rpInfo.RemoteIP;
			}

			// Heartbeats carry the sender's joined groups; RefreshUser copies them onto the
			// existing entry.
			newUser.GroupIDList=tAlive.GroupIDList;
			lock(m_UserList.SyncRoot)
			{
				User oldUser=FindUser(newUser);
				if(oldUser!=null)
				{
					RefreshUser(oldUser,newUser);
				}
				else
				{
					AddUser(newUser);
				}
			}
		}
		#endregion

		#region
		/// <summary>
		/// 点到点消息处理函数
		/// </summary>
		/// <param name="rpInfo"></param>
		private void TeleP2PMsgHandler(RecievedPackageInfo rpInfo)
		{
			TeleP2PMsg p2pMsg=new TeleP2PMsg(rpInfo.DataBytes);
			User fromUser=User.FromTeleUser(p2pMsg.From);
			if(fromUser.RealIP==String.Empty)
			{
				fromUser.RealIP=rpInfo.RemoteIP;
			}

			User toUser=User.FromTeleUser(p2pMsg.To);
            
			EMMessage message=new EMMessage(
							MessageType.P2PMessage,
							fromUser,
							toUser,
							String.Empty,
							p2pMsg.Msg.MsgFont,
							p2pMsg.Msg.FontColor,
							p2pMsg.Msg.MsgContent
							);

			if(OnMessageRecieved!=null) 
			{
				// Only messages addressed to this user's IP are shown, and nothing, not even an
				// auto-reply, happens when no handler is subscribed.
				if(toUser.IP==DataManager.GetUserInfo().IP)
				{
					OnMessageRecieved(message);

					if(this.AutoReply.AutoReplyFlag)
					{
						TeleMessage tMessage=new TeleMessage(new System.Drawing.Font("SimSun", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0),System.Drawing.Color.Blue,AutoReply.AutoReplyMsg);
						// From and To are swapped so the reply goes back to the sender.
						// TeleAutoReplyMsgHandler never replies, so two clients with auto-reply on
						// exchange at most one reply per message.
						TeleAutoReplyMsg tMsg=new TeleAutoReplyMsg(p2pMsg.To,p2pMsg.From,tMessage);

						Add2UDPSendList(tMsg);
					}
				}
			}
		}
		#endregion

		#region
		/// <summary>
		/// 群消息处理函数
		/// </summary>
		/// <param name="rpInfo"></param>
		private void TeleGroupMsgHandler(RecievedPackageInfo rpInfo)
		{
			TeleGroupMsg groupMsg=new TeleGroupMsg(rpInfo.DataBytes);
			User fromUser=User.FromTeleUser(groupMsg.From);
			if(fromUser.RealIP==String.Empty)
			{
				fromUser.RealIP=rpInfo.RemoteIP;
			}

			// Group messages are also received back from this user's own sends; those, and notices
			// from synthetic senders using this IP, are skipped.
			if(fromUser.IP==DataManager.GetUserInfo().IP)
			{
				return;
			}

            EMMessage message=new EMMessage(
					MessageType.GroupMessage,
					fromUser,
					null,
					groupMsg.GroupID,
					groupMsg.Msg.MsgFont,
					groupMsg.Msg.FontColor,
					groupMsg.Msg.MsgContent
					);

			GroupInfo inGi=DataManager.GetGroupInfoByID(message.GroupID);
			
			// Group messages are shown only for groups stored locally with the join flag set.
			if(OnMessageRecieved!=null && inGi!=null && inGi.GroupJoinFlag)
			{
			
				OnMessageRecieved(message);
                        
			}
		}
		#endregion
		
		#region
		/// <summary>
		/// 自动回复消息处理函数
		/// </summary>
		/// <param name="rpInfo"></param>
		private void TeleAutoReplyMsgHandler(RecievedPackageInfo rpInfo)
		{
			TeleAutoReplyMsg autoReplyMsg=new TeleAutoReplyMsg(rpInfo.DataBytes);
			User fromUser=User.FromTeleUser(autoReplyMsg.From);
			if(fromUser.RealIP==String.Empty)
			{
				fromUser.RealIP=rpInfo.RemoteIP;
			}

			User toUser=User.FromTeleUser(autoReplyMsg.To);

            EMMessage message=new EMMessage(
						MessageType.AutoReplyMessage,
						fromUser,
						toUser,
						String.Empty,
						autoReplyMsg.Msg.MsgFont,
						autoReplyMsg.Msg.FontColor,
						autoReplyMsg.Msg.MsgContent
						);

			if(OnMessageRecieved!=null) 
			{
				if(toUser.IP==DataManager.GetUserInfo().IP)
				{
					OnMessageRecieved(message);
				}
			}
		}
		#endregion
		
		#region
		/// <summary>
		/// 添加组信息处理函数
		/// </summary>
		/// <param name="rpInfo"></param>
		private void TeleAddGroupHandler(RecievedPackageInfo rpInfo)
		{
			TeleAddGroup tAddGroup=new TeleAddGroup(rpInfo.DataBytes);
			User fromUser=User.FromTeleUser(tAddGroup.From);
			if(fromUser.RealIP==String.Empty)
			{
				fromUser.RealIP=rpInfo.RemoteIP;
			}

			User toUser=User.FromTeleUser(tAddGroup.To);
			// The group is stored with its join flag set to true, marking it as joined.
			GroupInfo newGroup=new GroupInfo(tAddGroup.Group.GroupName,tAddGroup.Group.GroupDescribe,tAddGroup.Group.GroupID,true);

			if(toUser.IP==DataManager.GetUserInfo().IP)
			{
				// Stored before AliveMe runs, which builds its group list from
				// DataManager.GetGroupList.
				DataManager.SetGroupInfo(newGroup);
				if(OnGroupAdded!=null)
				{
					OnGroupAdded(fromUser,newGroup);
				}
				
				//检查组成员列表
				this.AliveMe();
				
				TeleMessage tMessage=new TeleMessage(new System.Drawing.Font("SimSun", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0),
					System.Drawing.Color.Blue,
					String.Format("[ {0} ] 已被 [ {1} ] 邀请加入 [ {2} ] 讨论组!",toUser.UserName,fromUser.UserName,newGroup.GroupName));
				// Announced to the group under a synthetic sender with this user's IP, so the
				// group-message handler here drops the echo.
				TeleGroupMsg tMsg=new TeleGroupMsg(new TeleUser("系统消息",toUser.IP,0,String.Empty,ConstData.EMVersion,"0.0.0.0",String.Empty),newGroup.GroupID,tMessage);

				Add2UDPSendList(tMsg);
			}
		}
		#endregion
		
		#region
		/// <summary>
		/// 在用户列表中寻找指定用户
		/// </summary>
		/// <param name="destUser">要寻找的用户信息</param>
		/// <returns>在用户列表中存在时返回相应用户的指针,否则为null</returns>
		private User FindUser(User destUser)
		{
			//遍历副本, 列表可能正被其他线程修改
			foreach(User item in GetUserList())
			{
				// Users are identified by IP alone; the first entry with an equal IP string wins,
				// so names and other fields are ignored.
				if(destUser.IP.CompareTo(item.IP)==0)
				{
					return item;
				}
			}

			return null;
		}
		/// <summary>
		/// 更新用户信息
		/// </summary>
		/// <param name="oldUserInfo">列表中原有的用户信息</param>
		/// <param name="newUserInfo">新截获到的用户信息</param>
		private void RefreshUser(User oldUserInfo,User newUserInfo)
		{
			if(m_Me.IP==newUserInfo.IP)
			{
				// When the entry is this user's own, the packet's RealIP, filled from the source
				// address if it was empty, is copied onto m_Me.
				m_Me.RealIP=newUserInfo.RealIP;
			}

			//凡是最新消息来到后都更改最后活动时间和组信息
			oldUserInfo.LastAliveTime=newUserInfo.LastAliveTime;
			oldUserInfo.GroupIDList=newUserInfo.GroupIDList;

			//如果用户昵称或描述被修改，则刷新之
			if(oldUserInfo.UserName.CompareTo(newUserInfo.UserName)!=0 || 
				oldUserInfo.UserDiscribe.CompareTo(newUserInfo.UserDiscribe)!=0 ||
				oldUserInfo.FaceIndex!=newUserInfo.FaceIndex ||
				oldUserInfo.EMVersion!=newUserInfo.EMVersion||
				oldUserInfo.FaceFileName!=newUserInfo.FaceFileName
				)
			{

				oldUserInfo.UserName=newUserInfo.UserName;
				oldUserInfo.UserDiscribe=newUserInfo.UserDiscribe;
				oldUserInfo.FaceIndex=newUserInfo.FaceIndex;
				oldUserInfo.EMVersion=newUserInfo.EMVersion;
				
				// FaceFileName counts as a change, so a new face image name raises
				// OnUserInfoUpdated.
				oldUserInfo.FaceFileName=newUserInfo.FaceFileName;

				if(OnUserInfoUpdated!=null)
				{
					// Subscribers receive the freshly parsed user object, not the list entry that
					// was just updated.
					this.OnUserInfoUpdated(newUserInfo);
				}
			
			}
		}
		/// <summary>
		/// 向用户列表中添加一个用户
		/// </summary>
		/// <param name="user">新添加的用户信息</param>
		private void AddUser(User user)
		{
			if(m_Me.IP==user.IP)
			{
				m_Me.RealIP=user.RealIP;
			}

            //改动列表和取副本时持有 m_UserList 本身, 以便副本总是完整的; 不用 SyncRoot,
            //因为处理线程持有 SyncRoot 时用 Invoke 通知界面, 而界面线程发消息时要取副本
            lock(m_UserList)
            {
                m_UserList.Add(user);
            }
            
			if(OnUserLogin!=null)
			{
				this.OnUserLogin(user);
			}
		}

		public ArrayList GetUserList()
		{
			lock(m_UserList)
			{
				// ArrayList.Clone is shallow: the copy can be iterated safely, but its User
				// objects are the same ones the manager updates.
				return (ArrayList)m_UserList.Clone();
			}
		}

		/// <summary>
		/// 从用户列表中移除一个用户
		/// </summary>
		/// <param name="user">要删除的用户信息</param>
		private void RemoveUser(User user)
		{
			lock(m_UserList)
			{
				// The caller passes the list's own object, either from FindUser or by index, so
				// Remove finds it.
				m_UserList.Remove(user);
			}
			if(OnUserLogoff!=null)
			{
				this.OnUserLogoff(user);
			}
		}

		/// <summary>
		/// 定时(每隔一段时间)刷新用户列表, 移除不活动的用户
		/// </summary>
		private void m_RefreshUserListTimer_Elapsed(object sender, EventArgs e)
		{
			lock(m_UserList.SyncRoot)
			{
				// Walks backwards so removing index i does not shift the entries still to be
				// checked.
				for(int i=m_UserList.Count-1;i>=0;i--)
				{
					User user=(User)m_UserList[i];
					//移除过期的用户
					if(user.LastAliveTime.AddMilliseconds(ConstData.RefreshInterval)<DateTime.Now)
					{
						RemoveUser(user);
					}
				}
			}
		}
		#endregion
		#endregion
	}
}
