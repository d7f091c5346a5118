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
		public MessageHandler SendMessage;
		public ChatFormClosingHandler OnChatFormClosing;

		private User m_Me;
		private User m_TalkingWith;
		private GroupInfo m_GroupInfo;
		private ImageList m_FaceList;
		private GetUserListHandler m_GetUserList;
		private Hashtable m_ADKeywords;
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

		//文件接收: 所有未结束的FileRecver，和显示各自状态的标签
		private ArrayList m_FileRecvers=new ArrayList();
		private ArrayList m_RunningRecvers=new ArrayList();
		private Hashtable m_FileLabels=new Hashtable();
		private Timer m_ProgressTimer=new Timer();

		//可选的字体颜色：TeleMessage只传递颜色名称
		private static readonly Color[] MsgColors={Color.Black,Color.Red,Color.Blue,Color.Green,
			Color.Purple,Color.Orange,Color.Brown,Color.Gray,Color.DarkBlue,Color.Magenta,Color.Teal};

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
		{
			m_Me=me;
			m_TalkingWith=talkingWith;
			m_FaceList=faceList;
			m_ADKeywords=adKeywords;
			m_LinkADList=linkADList;
			InitializeComponent();
			this.Text=string.Format("与 {0} 交谈",talkingWith.UserName);
		}

		//群聊
		public ChatForm(User me,GroupInfo groupInfo,ImageList faceList,GetUserListHandler getUserList,
			Hashtable adKeywords,Hashtable linkADList)
		{
			m_Me=me;
			m_GroupInfo=groupInfo;
			m_FaceList=faceList;
			m_GetUserList=getUserList;
			m_ADKeywords=adKeywords;
			m_LinkADList=linkADList;
			InitializeComponent();
			this.Text=string.Format("群 - {0}",groupInfo.GroupName);
		}

		private void InitializeComponent()
		{
			this.ClientSize=new Size(520,440);
			this.StartPosition=FormStartPosition.CenterScreen;

			m_HeaderPanel.Dock=DockStyle.Top;
			m_HeaderPanel.Height=48;
			Label titleLabel=new Label();
			titleLabel.Name="titleLabel";
			titleLabel.Font=new Font("SimSun",12F,FontStyle.Bold);
			titleLabel.SetBounds(8,4,400,20);
			titleLabel.Text=IsPrivateChat ? m_TalkingWith.UserName : m_GroupInfo.GroupName;
			Label describeLabel=new Label();
			describeLabel.SetBounds(8,26,500,18);
			describeLabel.Text=IsPrivateChat ? m_TalkingWith.UserDiscribe : m_GroupInfo.GroupDescribe;
			m_HeaderPanel.Controls.Add(titleLabel);
			m_HeaderPanel.Controls.Add(describeLabel);

			m_HistoryBox.Name="historyBox";
			m_HistoryBox.Dock=DockStyle.Fill;
			m_HistoryBox.ReadOnly=true;
			m_HistoryBox.BackColor=Color.White;

			m_FilePanel.Name="filePanel";
			m_FilePanel.Dock=DockStyle.Right;
			m_FilePanel.Width=230;
			m_FilePanel.FlowDirection=FlowDirection.TopDown;
			m_FilePanel.WrapContents=false;
			m_FilePanel.AutoScroll=true;
			m_FilePanel.Visible=false;

			//工具栏：字体、颜色、发送方式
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
			m_ToolStrip.Dock=DockStyle.Top;
			m_ToolStrip.GripStyle=ToolStripGripStyle.Hidden;
			m_ToolStrip.Items.Add(fontButton);
			m_ToolStrip.Items.Add(m_ColorComboBox);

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
			sendButton.SetBounds(350,3,75,26);
			sendButton.Anchor=AnchorStyles.Top|AnchorStyles.Right;
			sendButton.Click+=delegate { SendText(); };
			Button closeButton=new Button();
			closeButton.Name="closeButton";
			closeButton.Text="关闭(&C)";
			closeButton.SetBounds(435,3,75,26);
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
			this.Controls.Add(inputPanel);
			this.Controls.Add(m_HeaderPanel);

			m_ProgressTimer.Interval=500;
			m_ProgressTimer.Tick+=new EventHandler(m_ProgressTimer_Tick);
			m_ProgressTimer.Start();

			this.FormClosing+=new FormClosingEventHandler(ChatForm_FormClosing);
		}

		#region 消息
		/// <summary>
		/// Called on the network thread too, so the message is shown on the window's thread.
		/// </summary>
		public void OnMessageReceived(EMMessage message)
		{
			if(this.InvokeRequired)
			{
				this.BeginInvoke(new MessageHandler(OnMessageReceived),new object[]{message});
				return;
			}
			string title=message.From.UserName;
			if(message.Type==MessageType.AutoReplyMessage)
				title+=" (自动回复)";
			AppendMessage(title,Color.Blue,message.RecvTime,message.MsgContent,message.MsgFont,message.FontColor);
		}

		private void AppendMessage(string title,Color titleColor,DateTime time,string text,Font font,Color color)
		{
			AppendText(string.Format("{0}  {1}\n",title,time.ToString("HH:mm:ss")),this.Font,titleColor);
			AppendText("  "+text+"\n",font,color);
		}

		//在聊天记录中显示系统提示
		private void AppendSystem(string text,Color color)
		{
			AppendText(string.Format("[{0}] {1}\n",DateTime.Now.ToString("HH:mm:ss"),text),this.Font,color);
		}

		private void AppendText(string text,Font font,Color color)
		{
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
			if(text.Trim()==string.Empty)
				return;

			EMMessage message;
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
			AppendMessage(m_Me.UserName,Color.Green,DateTime.Now,text,m_MsgFont,m_MsgColor);
			m_InputBox.Clear();
		}

		private void m_InputBox_KeyDown(object sender, KeyEventArgs e)
		{
			// Enter sends while the quick send flag is on, Ctrl+Enter while it is off.
			if(e.KeyCode==Keys.Enter && e.Control!=m_QuickSendCheck.Checked)
			{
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
				m_MsgFont=dialog.Font;
				m_InputBox.Font=m_MsgFont;
			}
		}
		#endregion

		#region 接收文件
		/// <summary>
		/// Shows the offer with a folder to save into, accept and refuse. Each offer has its own
		/// entry, so a second offer does not lose the first.
		/// </summary>
		public void OnFileRecieving(FileRecver fileRecver)
		{
			Panel panel=new Panel();
			panel.Size=new Size(205,190);
			panel.BorderStyle=BorderStyle.FixedSingle;
			Label label=new Label();
			label.Name="fileLabel";
			label.SetBounds(2,2,200,100);
			label.Text=string.Format("{0} 发送 {1} 个文件，共 {2} 字节：\n{3}",fileRecver.From.UserName,
				fileRecver.FileCount,fileRecver.TotalSize,fileRecver.FileNames);
			TextBox folderBox=new TextBox();
			folderBox.Name="folderBox";
			folderBox.Text=Environment.GetFolderPath(Environment.SpecialFolder.Personal);
			folderBox.SetBounds(2,106,140,21);
			Button browseButton=new Button();
			browseButton.Text="浏览...";
			browseButton.SetBounds(146,105,55,23);
			browseButton.Click+=delegate
			{
				FolderBrowserDialog dialog=new FolderBrowserDialog();
				dialog.SelectedPath=folderBox.Text;
				if(dialog.ShowDialog(this)==DialogResult.OK)
					folderBox.Text=dialog.SelectedPath;
			};
			Button acceptButton=new Button();
			acceptButton.Name="acceptButton";
			acceptButton.Text="接收";
			acceptButton.SetBounds(2,134,70,26);
			Button refuseButton=new Button();
			refuseButton.Name="refuseButton";
			refuseButton.Text="拒绝";
			refuseButton.SetBounds(78,134,70,26);
			panel.Controls.AddRange(new Control[]{label,folderBox,browseButton,acceptButton,refuseButton});

			acceptButton.Click+=delegate
			{
				if(folderBox.Text.Trim()==string.Empty)
					return;
				fileRecver.SaveFolder=folderBox.Text.Trim();
				panel.Controls.Remove(browseButton);
				panel.Controls.Remove(acceptButton);
				panel.Controls.Remove(refuseButton);
				folderBox.ReadOnly=true;
				m_RunningRecvers.Add(fileRecver);
				fileRecver.Start();
			};
			refuseButton.Click+=delegate
			{
				fileRecver.Stop();
				EndFileRecv(fileRecver,"已拒绝接收。");
			};

			m_FileRecvers.Add(fileRecver);
			m_FileLabels[fileRecver]=label;
			fileRecver.FileRecvFinished+=new FileRecvHandler(OnFileRecvFinished);
			fileRecver.FileRecvCancelled+=new FileRecvHandler(OnFileRecvCancelled);
			m_FilePanel.Controls.Add(panel);
			m_FilePanel.Visible=true;
			AppendSystem(string.Format("{0} 要发送 {1} 个文件给您。",fileRecver.From.UserName,fileRecver.FileCount),Color.Gray);
		}

		//在工作线程上触发
		private void OnFileRecvFinished(FileRecver fileRecver)
		{
			this.BeginInvoke(new MethodInvoker(delegate
			{
				EndFileRecv(fileRecver,string.Format("接收完成，文件保存在 {0}",fileRecver.SaveFolder));
			}));
		}

		private void OnFileRecvCancelled(FileRecver fileRecver)
		{
			this.BeginInvoke(new MethodInvoker(delegate
			{
				EndFileRecv(fileRecver,"接收取消："+fileRecver.Exp.Message);
			}));
		}

		private void EndFileRecv(FileRecver fileRecver,string text)
		{
			m_FileRecvers.Remove(fileRecver);
			m_RunningRecvers.Remove(fileRecver);
			Label label=(Label)m_FileLabels[fileRecver];
			Panel panel=(Panel)label.Parent;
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
			foreach(FileRecver fileRecver in m_RunningRecvers)
			{
				((Label)m_FileLabels[fileRecver]).Text=string.Format("正在接收第 {0}/{1} 个文件：\n{2}\n{3}/{4} 字节",
					fileRecver.CurFileIndex,fileRecver.FileCount,fileRecver.CurFileName,
					fileRecver.CurRecvedLen,fileRecver.CurFileSize);
			}
		}
		#endregion

		private void ChatForm_FormClosing(object sender, FormClosingEventArgs e)
		{
			m_ProgressTimer.Stop();
			// Unhooked first: a stopped receive reports its end on a worker thread, and this
			// window can no longer take it.
			foreach(FileRecver fileRecver in m_FileRecvers)
			{
				fileRecver.FileRecvFinished-=new FileRecvHandler(OnFileRecvFinished);
				fileRecver.FileRecvCancelled-=new FileRecvHandler(OnFileRecvCancelled);
				fileRecver.Stop();
			}
			if(OnChatFormClosing!=null)
				OnChatFormClosing(this);
		}
	}
}
