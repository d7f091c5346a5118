/*
 * Edits the user's name, signature and face, the auto-reply and the message server address on
 * three tabs, starting from the values passed in. The result properties hold those same values,
 * and their Changed flags stay false, until okButton_Click validates the input, builds new values
 * and compares each with the old one. A face is either an index into the face list or, with index
 * -1, a picture file that faceFileButton_Click copies into the ReceivedImages folder.
 */
using System;
using System.Drawing;
using System.IO;
using System.Net;
using System.Text;
using System.Windows.Forms;
using EasyMessenger.ClassLib;

namespace EasyMessenger.GUI
{
	/// <summary>
	/// 设置窗口: tab 0 the name, signature and face, tab 1 the auto-reply, tab 2 the message server.
	/// MainForm reads the results once the window has closed with DialogResult.OK.
	/// </summary>
	public class ConfigurationForm : Form
	{
		public new FormClosedHandler OnFormClosed;

		/// <summary>
		/// The values passed in, kept for comparison when OK is pressed.
		/// </summary>
		private User m_MyInfo;
		private AutoReplyInfo m_OldAutoReply;
		private string m_OldUDPServer;

		private TabControl m_TabControl=new TabControl();
		private TextBox m_NameBox=new TextBox();
		private TextBox m_DescribeBox=new TextBox();
		private ListView m_FaceListView=new ListView();
		private CheckBox m_AutoReplyCheck=new CheckBox();
		private TextBox m_AutoReplyBox=new TextBox();
		private TextBox m_ServerBox=new TextBox();
		private Label m_FaceFileLabel=new Label();
		/// <summary>
		/// The picture file name in use; it starts as the user's current one and changes when a
		/// picture is taken.
		/// </summary>
		private string m_FaceFileName;

		private User m_UserInfo;
		private bool m_UserInfoChanged=false;
		private AutoReplyInfo m_AutoReply;
		private bool m_AutoReplyChanged=false;
		private string m_UDPServer;
		private bool m_UDPServerChanged=false;

		public User UserInfo
		{
			get { return m_UserInfo; }
		}

		public bool UserInfoChanged
		{
			get { return m_UserInfoChanged; }
		}

		public AutoReplyInfo AutoReply
		{
			get { return m_AutoReply; }
		}

		public bool AutoReplyChanged
		{
			get { return m_AutoReplyChanged; }
		}

		public string UDPServer
		{
			get { return m_UDPServer; }
		}

		public bool UDPServerChanged
		{
			get { return m_UDPServerChanged; }
		}

		public ConfigurationForm(User myInfo,ImageList faceList,AutoReplyInfo autoReply,string udpServer)
		{
			m_MyInfo=myInfo;
			m_OldAutoReply=autoReply;
			m_OldUDPServer=udpServer;
			m_UserInfo=myInfo;
			m_AutoReply=autoReply;
			m_UDPServer=udpServer;
			m_FaceFileName=myInfo.FaceFileName;

			FormLayout.InitDialog(this,"Easy Messenger 设置",400,400);
			this.StartPosition=FormStartPosition.CenterScreen;

			m_TabControl.SetBounds(5,5,390,350);
			this.Controls.Add(m_TabControl);

			//个人信息
			TabPage userPage=AddPage("个人信息");
			FormLayout.AddLabel(userPage,"昵称：",8,365);
			m_NameBox.Name="nameBox";
			m_NameBox.Text=myInfo.UserName;
			m_NameBox.SetBounds(8,26,365,21);
			FormLayout.AddLabel(userPage,"个性签名：",52,365);
			m_DescribeBox.Name="describeBox";
			m_DescribeBox.Text=myInfo.UserDiscribe;
			m_DescribeBox.Multiline=true;
			m_DescribeBox.SetBounds(8,70,365,50);
			FormLayout.AddLabel(userPage,"头像：",126,365);
			m_FaceListView.Name="faceListView";
			m_FaceListView.SetBounds(8,144,365,140);
			m_FaceListView.LargeImageList=faceList;
			m_FaceListView.MultiSelect=false;
			m_FaceListView.HideSelection=false;
			// The last image is the unread-message marker, not a face.
			for(int i=0;i<faceList.Images.Count-1;i++)
			{
				// Items have no text; each one shows face image i.
				m_FaceListView.Items.Add(new ListViewItem(string.Empty,i));
			}
			// A face index of -1 or beyond the list selects no item.
			if(myInfo.FaceIndex>=0 && myInfo.FaceIndex<m_FaceListView.Items.Count)
			{
				m_FaceListView.Items[myInfo.FaceIndex].Selected=true;
			}
			userPage.Controls.Add(m_NameBox);
			userPage.Controls.Add(m_DescribeBox);
			userPage.Controls.Add(m_FaceListView);
			Button faceFileButton=new Button();
			faceFileButton.Text="自定义头像...";
			faceFileButton.SetBounds(8,290,100,24);
			faceFileButton.Click+=new EventHandler(faceFileButton_Click);
			m_FaceFileLabel.SetBounds(112,294,260,18);
			// The picture's name is shown only while a picture is the current face.
			if(myInfo.FaceIndex==-1)
				m_FaceFileLabel.Text=m_FaceFileName;
			userPage.Controls.Add(faceFileButton);
			userPage.Controls.Add(m_FaceFileLabel);

			//自动回复
			TabPage autoReplyPage=AddPage("自动回复");
			m_AutoReplyCheck.Name="autoReplyCheck";
			m_AutoReplyCheck.Text="启用自动回复";
			m_AutoReplyCheck.Checked=autoReply.AutoReplyFlag;
			m_AutoReplyCheck.SetBounds(8,8,200,20);
			FormLayout.AddLabel(autoReplyPage,"回复内容：",34,365);
			m_AutoReplyBox.Name="autoReplyBox";
			m_AutoReplyBox.Text=autoReply.AutoReplyMsg;
			m_AutoReplyBox.Multiline=true;
			m_AutoReplyBox.SetBounds(8,52,365,100);
			autoReplyPage.Controls.Add(m_AutoReplyCheck);
			autoReplyPage.Controls.Add(m_AutoReplyBox);

			//消息服务器
			TabPage serverPage=AddPage("消息服务器");
			FormLayout.AddLabel(serverPage,"消息服务器的IP地址(不使用时留空)：",8,365);
			m_ServerBox.Name="serverBox";
			m_ServerBox.Text=udpServer;
			m_ServerBox.SetBounds(8,26,365,21);
			serverPage.Controls.Add(m_ServerBox);

			FormLayout.AddOkCancel(this,new EventHandler(okButton_Click));
			this.FormClosed+=delegate { if(OnFormClosed!=null) OnFormClosed(); };
		}

		private TabPage AddPage(string text)
		{
			TabPage page=new TabPage(text);
			m_TabControl.TabPages.Add(page);
			return page;
		}

		/// <summary>
		/// Takes a picture as one's face: it is copied into ReceivedImages beside the exe, from
		/// where it is sent to a peer that asks for it, and the face index becomes -1.
		/// </summary>
		private void faceFileButton_Click(object sender, EventArgs e)
		{
			OpenFileDialog dialog=new OpenFileDialog();
			dialog.Filter="图片文件|*.bmp;*.gif;*.jpg;*.jpeg;*.png;*.ico|所有文件|*.*";
			if(dialog.ShowDialog(this)!=DialogResult.OK)
				return;
			string fileName=Path.GetFileName(dialog.FileName);
			// TeleUser carries the name in 50 bytes.
			if(Encoding.UTF8.GetByteCount(fileName)>50)
			{
				MessageBox.Show(this,"图片的文件名太长，请改短后再试!",this.Text);
				return;
			}
			string folder=Path.Combine(Application.StartupPath,"ReceivedImages");
			// Does nothing when the folder already exists.
			Directory.CreateDirectory(folder);
			// Overwriting lets the same name be chosen again; the new picture replaces an earlier
			// copy with that name.
			File.Copy(dialog.FileName,Path.Combine(folder,fileName),true);
			m_FaceFileName=fileName;
			m_FaceFileLabel.Text=fileName;
			// Clearing the list selection makes okButton_Click take the picture as the face.
			m_FaceListView.SelectedItems.Clear();
		}

		public void ShowTabPage(int index)
		{
			m_TabControl.SelectedIndex=index;
		}

		/// <summary>
		/// Checks run in order, name first and then server. Each failure shows its tab and keeps
		/// the window open with nothing changed.
		/// </summary>
		private void okButton_Click(object sender, EventArgs e)
		{
			string userName=m_NameBox.Text.Trim();
			string server=m_ServerBox.Text.Trim();
			IPAddress address;
			if(userName==string.Empty)
			{
				ShowTabPage(0);
				MessageBox.Show(this,"请输入昵称!",this.Text);
				return;
			}
			// A blank server means none is used; otherwise it must parse as an IP address, not as
			// a host name.
			if(server!=string.Empty && !IPAddress.TryParse(server,out address))
			{
				ShowTabPage(2);
				MessageBox.Show(this,"消息服务器的地址必须是IP地址!",this.Text);
				return;
			}

			// A face from the list, else the picture taken, else the face as it was.
			int faceIndex=m_MyInfo.FaceIndex;
			string faceFileName=m_FaceFileName;
			// For example, selecting the fourth face gives index 3 and an empty file name. Taking
			// "me.png" while the old file name differs gives index -1. With neither, both old
			// values are kept.
			if(m_FaceListView.SelectedIndices.Count>0)
			{
				faceIndex=m_FaceListView.SelectedIndices[0];
				faceFileName=string.Empty;
			}
			else if(m_FaceFileName!=m_MyInfo.FaceFileName)
			{
				faceIndex=-1;
			}
			// IP, version and real IP are carried over unchanged.
			m_UserInfo=new User(userName,m_MyInfo.IP,faceIndex,m_DescribeBox.Text,
				m_MyInfo.EMVersion,m_MyInfo.RealIP,faceFileName);
			// On a first run nothing is stored yet, so the user info is saved even unchanged.
			m_UserInfoChanged=DataManager.IsFirstRun || userName!=m_MyInfo.UserName
				|| faceIndex!=m_MyInfo.FaceIndex || m_DescribeBox.Text!=m_MyInfo.UserDiscribe
				|| faceFileName!=m_MyInfo.FaceFileName;

			m_AutoReply=new AutoReplyInfo(m_AutoReplyCheck.Checked,m_AutoReplyBox.Text);
			// Counts as changed only if the flag or the text differs.
			m_AutoReplyChanged=m_AutoReply.AutoReplyFlag!=m_OldAutoReply.AutoReplyFlag
				|| m_AutoReply.AutoReplyMsg!=m_OldAutoReply.AutoReplyMsg;

			m_UDPServer=server;
			// An address equal to the old one, even when both are empty, counts as unchanged.
			m_UDPServerChanged=server!=m_OldUDPServer;

			this.DialogResult=DialogResult.OK;
			this.Close();
		}
	}
}
