/*
 * Shows one conversation window: a private chat with one peer or a group chat, depending on which
 * public constructor ran. Messages come in through OnMessageReceived, which may be called from
 * another thread and moves itself onto the window's thread. Typed text goes out through the
 * SendMessage callback set by the owner. Each file offer and each send gets an entry in the file
 * panel, and worker-thread events end these entries on the window's thread. A 500 ms timer updates
 * the running transfers, retries the peer's face in a private chat and refreshes the online
 * members in a group chat.
 */
using System;
using System.IO;
using System.Drawing;
using System.Collections;
using System.Windows.Forms;
using EasyMessenger.ClassLib;

namespace EasyMessenger.GUI
{
	/// <summary>
	/// 聊天窗口, for a private chat with one user or for a group. MainForm hands it the messages
	/// it receives, sends what is written here through SendMessage, and gives it the file offers
	/// of its peer.
	/// </summary>
	public class ChatForm : Form
	{
		/// <summary>
		/// Set by the owner; every send in this window goes through it, and an exception it throws
		/// is shown as a red line in the history.
		/// </summary>
		public MessageHandler SendMessage;
		/// <summary>
		/// Raised last while the window closes, after all its transfers have been unhooked and
		/// stopped.
		/// </summary>
		public ChatFormClosingHandler OnChatFormClosing;

		private User m_Me;
		private User m_TalkingWith;
		private GroupInfo m_GroupInfo;
		private ImageList m_FaceList;
		private GetUserListHandler m_GetUserList;
		/// <summary>
		/// Maps a keyword to the text added under any shown message that contains it.
		/// </summary>
		private Hashtable m_ADKeywords;
		/// <summary>
		/// Maps a link's text to the address it opens; only the first entry is shown.
		/// </summary>
		private Hashtable m_LinkADList;

		private Font m_MsgFont=new Font("SimSun",9.75F);
		private Color m_MsgColor=Color.Black;

		private RichTextBox m_HistoryBox=new RichTextBox();
		private TextBox m_InputBox=new TextBox();
		private ToolStrip m_ToolStrip=new ToolStrip();
		private ToolStripComboBox m_ColorComboBox=new ToolStripComboBox();
		private CheckBox m_QuickSendCheck=new CheckBox();
		private FlowLayoutPanel m_FilePanel=new FlowLayoutPanel();
		private Panel m_HeaderPanel=new Panel();
		private PictureBox m_FacePicture=new PictureBox();
		private Panel m_DetailPanel=new Panel();
		private PictureBox m_DetailFacePicture=new PictureBox();
		private ListView m_MemberListView=new ListView();
		private FolderBrowserDialog m_FolderDialog=new FolderBrowserDialog();

		//文件传输: 所有未结束的FileRecver和FileSender，正在传输的，和显示各自状态的标签
		private ArrayList m_Transfers=new ArrayList();
		private ArrayList m_Running=new ArrayList();
		private Hashtable m_FileLabels=new Hashtable();
		private Timer m_ProgressTimer=new Timer();
		/// <summary>
		/// Counts timer ticks in a group chat. The member list is rebuilt on ticks 1, 5, 9 and so
		/// on, which is every two seconds at the 500 ms interval.
		/// </summary>
		private int m_MemberTicks=0;
		/// <summary>
		/// Set once a face is shown, or once the face file turned out not to be a picture, so
		/// ShowFace stops trying.
		/// </summary>
		private bool m_FaceShown=false;

		//可选的字体颜色：TeleMessage只传递颜色名称
		private static readonly Color[] MsgColors={Color.Black,Color.Red,Color.Blue,Color.Green,
			Color.Purple,Color.Orange,Color.Brown,Color.Gray,Color.DarkBlue,Color.Magenta,Color.Teal};

		//全体成员群组，不能邀请
		private const string PublicGroupID="0123456789";

		/// <summary>
		/// The group constructor passes a null peer, so a set peer means a private chat.
		/// </summary>
		public bool IsPrivateChat
		{
			get { return m_TalkingWith!=null; }
		}

		public User TalkingWith
		{
			get { return m_TalkingWith; }
		}

		public GroupInfo GroupInfo
		{
			get { return m_GroupInfo; }
		}

		//私聊
		public ChatForm(User me,User talkingWith,ImageList faceList,Hashtable adKeywords,Hashtable linkADList)
			: this(me,talkingWith,null,faceList,null,adKeywords,linkADList)
		{
			this.Text=string.Format("与 {0} 交谈",talkingWith.UserName);
		}

		//群聊
		public ChatForm(User me,GroupInfo groupInfo,ImageList faceList,GetUserListHandler getUserList,
			Hashtable adKeywords,Hashtable linkADList)
			: this(me,null,groupInfo,faceList,getUserList,adKeywords,linkADList)
		{
			this.Text=string.Format("群 - {0}",groupInfo.GroupName);
		}

		/// <summary>
		/// Fields are set before InitializeComponent because it reads them to pick the layout; the
		/// public constructors set the title after it returns.
		/// </summary>
		private ChatForm(User me,User talkingWith,GroupInfo groupInfo,ImageList faceList,
			GetUserListHandler getUserList,Hashtable adKeywords,Hashtable linkADList)
		{
			m_Me=me;
			m_TalkingWith=talkingWith;
			m_GroupInfo=groupInfo;
			m_FaceList=faceList;
			m_GetUserList=getUserList;
			m_ADKeywords=adKeywords;
			m_LinkADList=linkADList;
			InitializeComponent();
		}

		/// <summary>
		/// Builds all controls in code. Only a private chat gets the file and detail buttons, the
		/// detail panel and the Load handler. Only a group other than the public one gets the
		/// invite button. A group chat fills its member list here, so the user list callback must
		/// already be given. The progress timer starts here and runs until the window closes.
		/// </summary>
		private void InitializeComponent()
		{
			this.ClientSize=new Size(600,460);
			this.StartPosition=FormStartPosition.CenterScreen;

			m_HeaderPanel.Size=new Size(this.ClientSize.Width,56);
			m_HeaderPanel.Dock=DockStyle.Top;
			m_FacePicture.Name="facePicture";
			m_FacePicture.SetBounds(4,4,48,48);
			m_FacePicture.SizeMode=PictureBoxSizeMode.Zoom;
			Label titleLabel=new Label();
			titleLabel.Name="titleLabel";
			titleLabel.Font=new Font("SimSun",12F,FontStyle.Bold);
			titleLabel.SetBounds(58,2,300,26);
			titleLabel.Text=IsPrivateChat ? m_TalkingWith.UserName : m_GroupInfo.GroupName;
			Label describeLabel=new Label();
			describeLabel.SetBounds(58,30,300,18);
			describeLabel.Text=IsPrivateChat ? m_TalkingWith.UserDiscribe : m_GroupInfo.GroupDescribe;
			m_HeaderPanel.Controls.Add(m_FacePicture);
			m_HeaderPanel.Controls.Add(titleLabel);
			m_HeaderPanel.Controls.Add(describeLabel);
			// One of the link ads, shown at the top right.
			foreach(DictionaryEntry entry in m_LinkADList)
			{
				LinkLabel adLabel=new LinkLabel();
				adLabel.Name="linkADLabel";
				adLabel.Text=(string)entry.Key;
				adLabel.SetBounds(this.ClientSize.Width-230,6,225,40);
				adLabel.Anchor=AnchorStyles.Top|AnchorStyles.Right;
				adLabel.LinkClicked+=delegate { OpenLink((string)entry.Value); };
				m_HeaderPanel.Controls.Add(adLabel);
				break;
			}

			m_HistoryBox.Name="historyBox";
			m_HistoryBox.Dock=DockStyle.Fill;
			m_HistoryBox.ReadOnly=true;
			m_HistoryBox.DetectUrls=true;
			m_HistoryBox.BackColor=Color.White;
			m_HistoryBox.LinkClicked+=delegate(object sender,LinkClickedEventArgs e) { OpenLink(e.LinkText); };

			m_FilePanel.Name="filePanel";
			m_FilePanel.Dock=DockStyle.Right;
			m_FilePanel.Width=230;
			m_FilePanel.FlowDirection=FlowDirection.TopDown;
			m_FilePanel.WrapContents=false;
			m_FilePanel.AutoScroll=true;
			m_FilePanel.Visible=false;

			//工具栏：字体、颜色；私聊时文件和详细资料，讨论组中邀请
			ToolStripButton fontButton=new ToolStripButton("字体");
			fontButton.Name="fontButton";
			fontButton.Click+=new EventHandler(fontButton_Click);
			m_ColorComboBox.Name="colorComboBox";
			m_ColorComboBox.DropDownStyle=ComboBoxStyle.DropDownList;
			foreach(Color color in MsgColors)
				m_ColorComboBox.Items.Add(color.Name);
			m_ColorComboBox.SelectedIndex=0;
			m_ColorComboBox.SelectedIndexChanged+=delegate
			{
				m_MsgColor=MsgColors[m_ColorComboBox.SelectedIndex];
				m_InputBox.ForeColor=m_MsgColor;
			};
			m_ToolStrip.Name="toolStrip";
			m_ToolStrip.Dock=DockStyle.Top;
			m_ToolStrip.GripStyle=ToolStripGripStyle.Hidden;
			m_ToolStrip.Items.Add(fontButton);
			m_ToolStrip.Items.Add(m_ColorComboBox);
			if(IsPrivateChat)
			{
				m_ToolStrip.Items.Add(new ToolStripButton("发送文件",null,new EventHandler(sendFilesButton_Click),"sendFilesButton"));
				m_ToolStrip.Items.Add(new ToolStripButton("发送文件夹",null,new EventHandler(sendFolderButton_Click),"sendFolderButton"));
				ToolStripButton detailButton=new ToolStripButton("详细资料");
				detailButton.Name="detailButton";
				detailButton.CheckOnClick=true;
				detailButton.Checked=DataManager.GetUserDetailFlag();
				detailButton.CheckedChanged+=delegate
				{
					DataManager.SetUserDetailFlag(detailButton.Checked);
					m_DetailPanel.Visible=detailButton.Checked;
				};
				m_ToolStrip.Items.Add(detailButton);
			}
			else if(m_GroupInfo.GroupID!=PublicGroupID)
			{
				ToolStripDropDownButton inviteButton=new ToolStripDropDownButton("邀请");
				inviteButton.Name="inviteButton";
				inviteButton.DropDownOpening+=new EventHandler(inviteButton_DropDownOpening);
				m_ToolStrip.Items.Add(inviteButton);
			}

			m_InputBox.Name="inputBox";
			m_InputBox.Multiline=true;
			m_InputBox.Dock=DockStyle.Fill;
			m_InputBox.Font=m_MsgFont;
			m_InputBox.KeyDown+=new KeyEventHandler(m_InputBox_KeyDown);

			Panel buttonPanel=new Panel();
			buttonPanel.Dock=DockStyle.Bottom;
			buttonPanel.Size=new Size(this.ClientSize.Width,32);
			m_QuickSendCheck.Name="quickSendCheck";
			m_QuickSendCheck.Text="按Enter键发送消息(否则Ctrl+Enter)";
			m_QuickSendCheck.SetBounds(6,6,260,20);
			m_QuickSendCheck.Checked=DataManager.GetQuickSendFlag();
			m_QuickSendCheck.CheckedChanged+=delegate { DataManager.SetQuickSendFlag(m_QuickSendCheck.Checked); };
			Button sendButton=new Button();
			sendButton.Name="sendButton";
			sendButton.Text="发送(&S)";
			sendButton.SetBounds(this.ClientSize.Width-170,3,75,26);
			sendButton.Anchor=AnchorStyles.Top|AnchorStyles.Right;
			sendButton.Click+=delegate { SendText(); };
			Button closeButton=new Button();
			closeButton.Name="closeButton";
			closeButton.Text="关闭(&C)";
			closeButton.SetBounds(this.ClientSize.Width-85,3,75,26);
			closeButton.Anchor=AnchorStyles.Top|AnchorStyles.Right;
			closeButton.Click+=delegate { this.Close(); };
			buttonPanel.Controls.Add(m_QuickSendCheck);
			buttonPanel.Controls.Add(sendButton);
			buttonPanel.Controls.Add(closeButton);

			Panel inputPanel=new Panel();
			inputPanel.Dock=DockStyle.Bottom;
			inputPanel.Height=130;
			inputPanel.Controls.Add(m_InputBox);
			inputPanel.Controls.Add(m_ToolStrip);
			inputPanel.Controls.Add(buttonPanel);

			this.Controls.Add(m_HistoryBox);
			this.Controls.Add(m_FilePanel);
			if(IsPrivateChat)
			{
				//对方的详细资料
				m_DetailPanel.Name="detailPanel";
				m_DetailPanel.Dock=DockStyle.Right;
				m_DetailPanel.Width=170;
				m_DetailPanel.Visible=DataManager.GetUserDetailFlag();
				m_DetailFacePicture.SetBounds(4,4,64,64);
				m_DetailFacePicture.SizeMode=PictureBoxSizeMode.Zoom;
				Label detailLabel=new Label();
				detailLabel.Name="detailLabel";
				detailLabel.SetBounds(4,72,162,200);
				detailLabel.Text=string.Format("昵称：{0}\n实名：{1}\nIP：{2}\n版本：{3}\n签名：\n{4}",
					m_TalkingWith.UserName,GetRealNameFromIP.GetName(m_TalkingWith.IP),
					m_TalkingWith.IP,m_TalkingWith.EMVersion,m_TalkingWith.UserDiscribe);
				m_DetailPanel.Controls.Add(m_DetailFacePicture);
				m_DetailPanel.Controls.Add(detailLabel);
				this.Controls.Add(m_DetailPanel);
				this.Load+=new EventHandler(ChatForm_Load);
			}
			else
			{
				//在线的组成员
				m_MemberListView.Name="memberListView";
				m_MemberListView.Dock=DockStyle.Right;
				m_MemberListView.Width=150;
				m_MemberListView.View=View.Details;
				m_MemberListView.HeaderStyle=ColumnHeaderStyle.Nonclickable;
				m_MemberListView.Columns.Add("在线成员",140);
				m_MemberListView.SmallImageList=m_FaceList;
				this.Controls.Add(m_MemberListView);
				RefreshMembers();
			}
			this.Controls.Add(inputPanel);
			this.Controls.Add(m_HeaderPanel);

			m_ProgressTimer.Interval=500;
			m_ProgressTimer.Tick+=new EventHandler(m_ProgressTimer_Tick);
			m_ProgressTimer.Start();

			this.FormClosing+=new FormClosingEventHandler(ChatForm_FormClosing);
		}

		#region 头像和组成员
		//ImageRecver把收到的图片存放在这里
		private static string ReceivedImagesFolder
		{
			get
			{
				return Path.Combine(Path.GetDirectoryName(typeof(ImageRecver).Assembly.Location),"ReceivedImages");
			}
		}

		/// <summary>
		/// A face of -1 is a picture of the peer's own: when it is not here yet, it is asked for
		/// once, and the progress timer shows it once it has arrived.
		/// </summary>
		private void ChatForm_Load(object sender, EventArgs e)
		{
			ShowFace();
			// SendMessage may be unset when the window loads; in that case no request is sent, and
			// the face appears only if its file arrives anyway.
			if(!m_FaceShown && m_TalkingWith.FaceIndex==-1 && m_TalkingWith.FaceFileName!=string.Empty && SendMessage!=null)
			{
				try
				{
					SendMessage(new EMMessage(MessageType.RequestFaceFile,m_Me,m_TalkingWith));
				}
				catch(Exception exp)
				{
					AppendSystem(exp.Message,Color.Red);
				}
			}
		}

		/// <summary>
		/// Uses the built-in face when the index is in range; otherwise it reads the peer's picture
		/// from ReceivedImagesFolder. A missing file returns without setting m_FaceShown, so the
		/// next timer tick tries again.
		/// </summary>
		private void ShowFace()
		{
			if(m_FaceShown)
				return;
			Image face=null;
			if(m_TalkingWith.FaceIndex>=0 && m_TalkingWith.FaceIndex<m_FaceList.Images.Count)
			{
				face=m_FaceList.Images[m_TalkingWith.FaceIndex];
			}
			else if(m_TalkingWith.FaceIndex==-1 && m_TalkingWith.FaceFileName!=string.Empty)
			{
				string path=Path.Combine(ReceivedImagesFolder,m_TalkingWith.FaceFileName);
				if(!File.Exists(path))
					return;
				try
				{
					// The picture is decoded from a copy of its bytes in memory, so the file is
					// not kept open.
					face=Image.FromStream(new MemoryStream(File.ReadAllBytes(path)));
				}
				catch(ArgumentException)
				{
					// Not a picture: the face stays empty, and it is not read again.
					m_FaceShown=true;
				}
			}
			if(face!=null)
			{
				m_FacePicture.Image=face;
				m_DetailFacePicture.Image=face;
				m_FaceShown=true;
			}
		}

		/// <summary>
		/// Lists the online users whose group list holds this group.
		/// </summary>
		private void RefreshMembers()
		{
			// Redraw is held off while the list is cleared and refilled.
			m_MemberListView.BeginUpdate();
			m_MemberListView.Items.Clear();
			foreach(User user in m_GetUserList())
			{
				// A user with no group list is never listed.
				if(user.GroupIDList!=null && user.GroupIDList.Contains(m_GroupInfo.GroupID))
				{
					ListViewItem item=new ListViewItem(user.UserName,user.FaceIndex);
					item.Tag=user;
					m_MemberListView.Items.Add(item);
				}
			}
			m_MemberListView.EndUpdate();
		}

		/// <summary>
		/// Offers the online users who are not members; the one clicked is sent the group.
		/// </summary>
		private void inviteButton_DropDownOpening(object sender, EventArgs e)
		{
			ToolStripDropDownButton inviteButton=(ToolStripDropDownButton)sender;
			// The menu is rebuilt on each opening, so it follows who is online and who has joined.
			inviteButton.DropDownItems.Clear();
			foreach(User user in m_GetUserList())
			{
				if(user.GroupIDList!=null && user.GroupIDList.Contains(m_GroupInfo.GroupID))
					continue;
				// A copy per pass, so each menu item's delegate keeps its own user.
				User invited=user;
				inviteButton.DropDownItems.Add(user.UserName,null,delegate
				{
					try
					{
						SendMessage(new EMMessage(m_Me,invited,m_GroupInfo));
						AppendSystem(string.Format("已邀请 {0} 加入讨论组 {1}。",invited.UserName,m_GroupInfo.GroupName),Color.Gray);
					}
					catch(Exception exp)
					{
						AppendSystem(exp.Message,Color.Red);
					}
				});
			}
		}

		private void OpenLink(string url)
		{
			try
			{
				// Any failure to open the address shows as a red line in the history.
				System.Diagnostics.Process.Start(url);
			}
			catch(Exception exp)
			{
				AppendSystem(exp.Message,Color.Red);
			}
		}
		#endregion

		#region 消息
		/// <summary>
		/// Called on the network thread too, so the message is shown on the window's thread.
		/// </summary>
		public void OnMessageReceived(EMMessage message)
		{
			if(this.InvokeRequired)
			{
				// BeginInvoke queues the same call on the window's thread and returns without
				// waiting.
				this.BeginInvoke(new MessageHandler(OnMessageReceived),new object[]{message});
				return;
			}
			string title=message.From.UserName;
			if(message.Type==MessageType.AutoReplyMessage)
				title+=" (自动回复)";
			AppendMessage(title,Color.Blue,message.RecvTime,message.MsgContent,message.MsgFont,message.FontColor);
		}

		/// <summary>
		/// A message that holds an ad keyword is followed by the keyword's link.
		/// </summary>
		private void AppendMessage(string title,Color titleColor,DateTime time,string text,Font font,Color color)
		{
			// The header uses the window font and the given title color; the body uses the
			// sender's font and color. For example, a message "see the sale" with the keyword
			// "sale" gets a gray line "  sale: " followed by that keyword's text.
			AppendText(string.Format("{0}  {1}\n",title,time.ToString("HH:mm:ss")),this.Font,titleColor);
			AppendText("  "+text+"\n",font,color);
			foreach(DictionaryEntry entry in m_ADKeywords)
			{
				if(text.IndexOf((string)entry.Key)>=0)
					AppendText(string.Format("  {0}: {1}\n",entry.Key,entry.Value),this.Font,Color.Gray);
			}
		}

		//在聊天记录中显示系统提示
		private void AppendSystem(string text,Color color)
		{
			AppendText(string.Format("[{0}] {1}\n",DateTime.Now.ToString("HH:mm:ss"),text),this.Font,color);
		}

		private void AppendText(string text,Font font,Color color)
		{
			// Moving the caret to the end with nothing selected makes the selection font and color
			// apply to the text appended next.
			m_HistoryBox.SelectionStart=m_HistoryBox.TextLength;
			m_HistoryBox.SelectionLength=0;
			m_HistoryBox.SelectionFont=font;
			m_HistoryBox.SelectionColor=color;
			m_HistoryBox.AppendText(text);
			m_HistoryBox.ScrollToCaret();
		}

		private void SendText()
		{
			string text=m_InputBox.Text;
			// Whitespace-only input is not sent and stays in the box.
			if(text.Trim()==string.Empty)
				return;

			EMMessage message;
			// A private message carries the peer and no group ID; a group message carries the
			// group ID and no recipient.
			if(IsPrivateChat)
				message=new EMMessage(MessageType.P2PMessage,m_Me,m_TalkingWith,String.Empty,m_MsgFont,m_MsgColor,text);
			else
				message=new EMMessage(MessageType.GroupMessage,m_Me,null,m_GroupInfo.GroupID,m_MsgFont,m_MsgColor,text);

			try
			{
				if(SendMessage!=null)
					SendMessage(message);
			}
			catch(Exception e)
			{
				// The text stays in the box, so it can be sent again.
				AppendSystem(e.Message,Color.Red);
				return;
			}
			// Own messages are shown in green, and only once the send has not thrown.
			AppendMessage(m_Me.UserName,Color.Green,DateTime.Now,text,m_MsgFont,m_MsgColor);
			m_InputBox.Clear();
		}

		private void m_InputBox_KeyDown(object sender, KeyEventArgs e)
		{
			// Enter sends while the quick send flag is on, Ctrl+Enter while it is off.
			if(e.KeyCode==Keys.Enter && e.Control!=m_QuickSendCheck.Checked)
			{
				// With quick send on, a plain Enter has Control false, which differs from true, so
				// it sends; Ctrl+Enter then does not. The key press is suppressed so Enter adds no
				// new line to the box.
				e.SuppressKeyPress=true;
				SendText();
			}
		}

		private void fontButton_Click(object sender, EventArgs e)
		{
			FontDialog dialog=new FontDialog();
			dialog.Font=m_MsgFont;
			if(dialog.ShowDialog(this)==DialogResult.OK)
			{
				// The chosen font applies to later messages and to the input box, not to what is
				// already in the history.
				m_MsgFont=dialog.Font;
				m_InputBox.Font=m_MsgFont;
			}
		}
		#endregion

		#region 文件传输
		/// <summary>
		/// Adds an entry for one transfer to the file panel: a label that shows its state, with
		/// the given controls below it.
		/// </summary>
		private Label AddFileEntry(object transfer,string text,params Control[] controls)
		{
			// Registers the transfer in m_Transfers and in m_FileLabels, keyed by the transfer
			// object, and makes the file panel visible. The label fills the top 100 pixels, so
			// callers place their controls from about 105 down.
			Panel panel=new Panel();
			panel.Size=new Size(205,190);
			panel.BorderStyle=BorderStyle.FixedSingle;
			Label label=new Label();
			label.Name="fileLabel";
			label.SetBounds(2,2,200,100);
			label.Text=text;
			panel.Controls.Add(label);
			panel.Controls.AddRange(controls);
			m_Transfers.Add(transfer);
			m_FileLabels[transfer]=label;
			m_FilePanel.Controls.Add(panel);
			m_FilePanel.Visible=true;
			return label;
		}

		private static Button NewButton(string name,string text,int left,int top)
		{
			Button button=new Button();
			button.Name=name;
			button.Text=text;
			button.SetBounds(left,top,70,26);
			return button;
		}

		/// <summary>
		/// Shows the offer with a folder to save into, accept and refuse. Each offer has its own
		/// entry, so a second offer does not lose the first.
		/// </summary>
		public void OnFileRecieving(FileRecver fileRecver)
		{
			TextBox folderBox=new TextBox();
			folderBox.Name="folderBox";
			// The save folder starts as the user's Personal folder and can be edited or browsed.
			folderBox.Text=Environment.GetFolderPath(Environment.SpecialFolder.Personal);
			folderBox.SetBounds(2,106,140,21);
			Button browseButton=new Button();
			browseButton.Text="浏览...";
			browseButton.SetBounds(146,105,55,23);
			browseButton.Click+=delegate
			{
				m_FolderDialog.SelectedPath=folderBox.Text;
				if(m_FolderDialog.ShowDialog(this)==DialogResult.OK)
					folderBox.Text=m_FolderDialog.SelectedPath;
			};
			Button acceptButton=NewButton("acceptButton","接收",2,134);
			Button refuseButton=NewButton("refuseButton","拒绝",78,134);
			acceptButton.Click+=delegate
			{
				// A blank folder leaves the offer waiting.
				if(folderBox.Text.Trim()==string.Empty)
					return;
				fileRecver.SaveFolder=folderBox.Text.Trim();
				browseButton.Parent.Controls.Remove(browseButton);
				// acceptButton's Parent is used here to reach the panel, so acceptButton itself is
				// removed only afterwards.
				acceptButton.Parent.Controls.Remove(refuseButton);
				acceptButton.Parent.Controls.Remove(acceptButton);
				folderBox.ReadOnly=true;
				// From now on the timer shows this transfer's progress.
				m_Running.Add(fileRecver);
				fileRecver.Start();
			};
			refuseButton.Click+=delegate
			{
				// A refused offer is ended at once on the window's thread; it never entered
				// m_Running.
				fileRecver.Stop();
				EndTransfer(fileRecver,"已拒绝接收。");
			};

			AddFileEntry(fileRecver,string.Format("{0} 发送 {1} 个文件，共 {2} 字节：\n{3}",fileRecver.From.UserName,
				fileRecver.FileCount,fileRecver.TotalSize,fileRecver.FileNames),
				folderBox,browseButton,acceptButton,refuseButton);
			fileRecver.FileRecvFinished+=new FileRecvHandler(OnFileRecvFinished);
			fileRecver.FileRecvCancelled+=new FileRecvHandler(OnFileRecvCancelled);
			AppendSystem(string.Format("{0} 要发送 {1} 个文件给您。",fileRecver.From.UserName,fileRecver.FileCount),Color.Gray);
		}

		//在工作线程上触发
		private void OnFileRecvFinished(FileRecver fileRecver)
		{
			// Each file named in the offer is recorded in the history; the list ends with a "..."
			// line when it holds more than eleven.
			HistoryXmlHandler history=new HistoryXmlHandler(Application.StartupPath);
			// One time stamp is used for every file of the offer.
			DateTime now=DateTime.Now;
			foreach(string name in fileRecver.FileNames.Split(new char[]{'\r','\n'},StringSplitOptions.RemoveEmptyEntries))
			{
				if(name!="...")
				{
					history.AddFile(fileRecver.From.IP,fileRecver.From.UserName,now.ToString("yyyy-MM-dd"),
						now.ToString("HH:mm:ss"),Path.Combine(fileRecver.SaveFolder,name));
				}
			}
			ShowTransferEnd(fileRecver,string.Format("接收完成，文件保存在 {0}",fileRecver.SaveFolder));
		}

		private void OnFileRecvCancelled(FileRecver fileRecver)
		{
			ShowTransferEnd(fileRecver,"接收取消："+fileRecver.Exp.Message);
		}

		private void sendFilesButton_Click(object sender, EventArgs e)
		{
			OpenFileDialog dialog=new OpenFileDialog();
			dialog.Multiselect=true;
			if(dialog.ShowDialog(this)==DialogResult.OK)
			{
				// Files chosen in one dialog share a folder, so the first file's folder is the
				// start folder.
				SendFiles(Path.GetDirectoryName(dialog.FileNames[0]),dialog.FileNames);
			}
		}

		private void sendFolderButton_Click(object sender, EventArgs e)
		{
			if(m_FolderDialog.ShowDialog(this)==DialogResult.OK)
			{
				// Trimming a trailing separator makes GetDirectoryName give the parent: D:\Photos\
				// becomes D:\Photos, whose parent is D:\.
				string folder=m_FolderDialog.SelectedPath.TrimEnd(Path.DirectorySeparatorChar);
				// Files in all subfolders are included; a folder with no file anywhere below it is
				// refused.
				string[] fileNames=Directory.GetFiles(folder,"*",SearchOption.AllDirectories);
				if(fileNames.Length==0)
				{
					MessageBox.Show(this,"该文件夹中没有文件!",this.Text);
					return;
				}
				// The folder's parent is the start folder, so the receiver rebuilds the folder.
				SendFiles(Path.GetDirectoryName(folder),fileNames);
			}
		}

		private void SendFiles(string startFolder,string[] fileNames)
		{
			long totalSize=0;
			// The total is summed from each file's current length before the offer goes out.
			foreach(string fileName in fileNames)
				totalSize+=new FileInfo(fileName).Length;

			FileSender fileSender=new FileSender(m_Me,m_TalkingWith,startFolder,fileNames,totalSize);
			Button cancelButton=NewButton("cancelSendButton","取消",2,134);
			cancelButton.Click+=delegate { StopSending(fileSender); };
			AddFileEntry(fileSender,string.Format("等待 {0} 接收 {1} 个文件，共 {2} 字节……",
				m_TalkingWith.UserName,fileNames.Length,totalSize),cancelButton);
			fileSender.FileSendStarted+=new FileSendHandler(OnFileSendStarted);
			fileSender.FileSendFinished+=new FileSendHandler(OnFileSendFinished);
			fileSender.FileSendCancelled+=new FileSendHandler(OnFileSendCancelled);
			// Started only after its handlers are attached, so none of its events is missed.
			fileSender.Start();
		}

		//在发送线程上触发
		private void OnFileSendStarted(FileSender fileSender)
		{
			// Raised on the sending thread, so the sender joins m_Running on the window's thread,
			// where the timer reads the list.
			this.BeginInvoke(new MethodInvoker(delegate
			{
				m_Running.Add(fileSender);
				AppendSystem("对方已接收，开始发送文件。",Color.Gray);
			}));
		}

		/// <summary>
		/// Stop closes the sender's socket, which is not there before it connects nor after
		/// it ends; either way there is nothing left to stop.
		/// </summary>
		private static void StopSending(FileSender fileSender)
		{
			try
			{
				fileSender.Stop();
			}
			catch(Exception)
			{
			}
		}

		private void OnFileSendFinished(FileSender fileSender)
		{
			ShowTransferEnd(fileSender,string.Format("{0} 个文件发送完成。",fileSender.FileCount));
		}

		private void OnFileSendCancelled(FileSender fileSender)
		{
			ShowTransferEnd(fileSender,"发送取消："+fileSender.Exp.Message);
		}

		private void ShowTransferEnd(object transfer,string text)
		{
			// Finish and cancel events arrive on worker threads; the entry is ended on the
			// window's thread.
			this.BeginInvoke(new MethodInvoker(delegate { EndTransfer(transfer,text); }));
		}

		private void EndTransfer(object transfer,string text)
		{
			// Leaving both lists stops the timer's updates for this transfer. Removing an item
			// that is not there does nothing, as for a sender that never started.
			m_Transfers.Remove(transfer);
			m_Running.Remove(transfer);
			Label label=(Label)m_FileLabels[transfer];
			Panel panel=(Panel)label.Parent;
			// Counting down keeps RemoveAt from shifting entries not yet visited.
			for(int i=panel.Controls.Count-1;i>=0;i--)
			{
				if(panel.Controls[i] is Button)
					panel.Controls.RemoveAt(i);
			}
			label.Text=text;
			AppendSystem(text,Color.Gray);
		}

		private void m_ProgressTimer_Tick(object sender, EventArgs e)
		{
			foreach(object transfer in m_Running)
			{
				FileRecver fileRecver=transfer as FileRecver;
				FileSender fileSender=transfer as FileSender;
				string text;
				// Each entry is either a FileRecver or a FileSender, so one of the two casts
				// succeeds.
				if(fileRecver!=null)
					text=string.Format("正在接收第 {0}/{1} 个文件：\n{2}\n{3}/{4} 字节",fileRecver.CurFileIndex,
						fileRecver.FileCount,fileRecver.CurFileName,fileRecver.CurRecvedLen,fileRecver.CurFileSize);
				else
					text=string.Format("正在发送第 {0}/{1} 个文件：\n{2}\n{3}/{4} 字节",fileSender.CurFileIndex,
						fileSender.FileCount,fileSender.CurFileName,fileSender.CurSentLen,fileSender.CurFileSize);
				((Label)m_FileLabels[transfer]).Text=text;
			}
			// A private chat retries the face on every tick.
			if(IsPrivateChat)
				ShowFace();
			else if(++m_MemberTicks%4==1)
				RefreshMembers();
		}
		#endregion

		private void ChatForm_FormClosing(object sender, FormClosingEventArgs e)
		{
			// No more ticks run while the window is closing.
			m_ProgressTimer.Stop();
			// Unhooked first: a stopped transfer reports its end on a worker thread, and this
			// window can no longer take it.
			foreach(object transfer in m_Transfers)
			{
				FileRecver fileRecver=transfer as FileRecver;
				FileSender fileSender=transfer as FileSender;
				if(fileRecver!=null)
				{
					fileRecver.FileRecvFinished-=new FileRecvHandler(OnFileRecvFinished);
					fileRecver.FileRecvCancelled-=new FileRecvHandler(OnFileRecvCancelled);
					fileRecver.Stop();
				}
				else
				{
					fileSender.FileSendStarted-=new FileSendHandler(OnFileSendStarted);
					fileSender.FileSendFinished-=new FileSendHandler(OnFileSendFinished);
					fileSender.FileSendCancelled-=new FileSendHandler(OnFileSendCancelled);
					StopSending(fileSender);
				}
			}
			if(OnChatFormClosing!=null)
				OnChatFormClosing(this);
		}
	}
}
