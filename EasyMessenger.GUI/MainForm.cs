/*
 * Runs the main messenger window. It builds the tab UI, starts a MainControl, and routes that
 * control's events (logins, logoffs, profile updates, incoming messages, file offers, group
 * additions) through Invoke to the lists and chat windows. Incoming messages go into a pending
 * list. DispatchMessage hands each one to the open ChatForm for its sender or group and leaves the
 * rest queued. A 700 ms timer retries delivery and blinks the tray and list icons while anything
 * is still queued. Where both shared lists are locked, the chat-form list is always locked before
 * the message list.
 */
using System;
using System.IO;
using System.Drawing;
using System.Threading;
using System.Collections;
using System.Windows.Forms;
using System.Diagnostics;
using EasyMessenger.ClassLib;
using System.Text.RegularExpressions;

namespace EasyMessenger.GUI
{
	/// <summary>
	/// MainForm 的摘要说明。
	/// </summary>
	public class MainForm : System.Windows.Forms.Form
	{
		private System.Windows.Forms.StatusStrip statusStrip;
		private System.Windows.Forms.ToolStripStatusLabel myStatusLabel;
		private System.Windows.Forms.ImageList controlImageList;
		private System.Windows.Forms.ToolTip toolTip;
		private System.Windows.Forms.ImageList userFaceList;
		private System.Windows.Forms.ToolStripStatusLabel autoReplyLabel;
		private System.Windows.Forms.MenuStrip menuStrip;
		private System.Windows.Forms.ToolStripMenuItem MainMenu;
		private System.Windows.Forms.ToolStripMenuItem configurationMenuItem;
		private System.Windows.Forms.ToolStripMenuItem exitMenuItem;
		private System.Windows.Forms.ToolStripMenuItem aboutMenuItem;
		private System.Windows.Forms.ToolStripSeparator toolStripMenuItemSplit1;

		/// <summary>
		/// Enabled by Init only after the lists and icons it touches exist; each tick retries
		/// message delivery and advances the icon blink.
		/// </summary>
		private System.Windows.Forms.Timer timerForNotice;
		private System.Windows.Forms.NotifyIcon notifyIcon;
		private System.Windows.Forms.ContextMenuStrip contextMenuStripNotifyIcon;
		private System.Windows.Forms.ToolStripMenuItem toolStripMenuItemConfiguration;
		private System.Windows.Forms.ToolStripMenuItem toolStripMenuItemAbout;
		private System.Windows.Forms.ToolStripSeparator toolStripMenuItem1;
		private System.Windows.Forms.ToolStripMenuItem toolStripMenuItemExit;
		private System.Windows.Forms.ContextMenuStrip contextMenuGroupListView;
		private System.Windows.Forms.ToolStripMenuItem toolStripMenuItemCreateGroup;
		private System.Windows.Forms.ToolStripSeparator toolStripMenuItem2;
		private System.Windows.Forms.ToolStripMenuItem toolStripMenuItemJoinGroup;
		private System.Windows.Forms.ToolStripMenuItem toolStripMenuItemExitGroup;
		private System.Windows.Forms.ToolStripMenuItem toolStripMenuItemDeleteGroup;
		private System.Windows.Forms.ContextMenuStrip contextMenuStripUrlListView;
		private System.Windows.Forms.ToolStripMenuItem toolStripMenuItemAddUrl;
		private System.Windows.Forms.ToolStripMenuItem toolStripMenuItemDeleteUrl;
		private System.Windows.Forms.ContextMenuStrip contextMenuStripUserListView;
		private System.Windows.Forms.ToolStripMenuItem toolStripMenuItemLargeFace;
		private System.Windows.Forms.ToolStripMenuItem toolStripMenuItemSmallFace;
		private System.Windows.Forms.ImageList groupImageList;
		private System.Windows.Forms.ToolStripMenuItem toolStripMenuItemShowWnd;
		private System.Windows.Forms.ToolStripMenuItem toolStripMenuItemHideWnd;
		/// <summary>
		/// Draws the whole form with a skin file; the skin menu handlers set SkinFile, and Init
		/// replays the stored choice at start.
		/// </summary>
		private Sunisoft.IrisSkin.SkinEngine skinEngine1;
		private ToolStripMenuItem skinMenuItem;
		private ToolStripMenuItem calmnessToolStripMenuItem;
		private ToolStripMenuItem deepCyanToolStripMenuItem;
		private ToolStripMenuItem diamondBlueToolStripMenuItem;
		private ToolStripMenuItem eighteenToolStripMenuItem;
		private ToolStripMenuItem emeraldToolStripMenuItem;
		private ToolStripMenuItem glassBrownToolStripMenuItem;
		private ToolStripMenuItem longhornToolStripMenuItem;
		private ToolStripMenuItem macOSToolStripMenuItem;
		private ToolStripMenuItem midsummerToolStripMenuItem;
		private ToolStripMenuItem mP10ToolStripMenuItem;
		private ToolStripMenuItem mSNToolStripMenuItem;
		private ToolStripMenuItem oneBlueToolStripMenuItem;
		private ToolStripMenuItem pageToolStripMenuItem;
		private ToolStripMenuItem realOneToolStripMenuItem;
		private ToolStripMenuItem silverToolStripMenuItem;
		private ToolStripMenuItem sportsBlackToolStripMenuItem;
		private ToolStripMenuItem steelBlackToolStripMenuItem;
		private ToolStripMenuItem vista1ToolStripMenuItem;
		private ToolStripMenuItem vista2ToolStripMenuItem;
		private ToolStripMenuItem warmToolStripMenuItem;
		private ToolStripMenuItem waveToolStripMenuItem;
		private ToolStripMenuItem xPSilverToolStripMenuItem;
		private ToolStripMenuItem noSkinToolStripMenuItem;
		private ToolStripMenuItem hideWndToolStripMenuItem;
		private TabPage tabPage3;
		private ToolStrip urlToolStrip;
		private ListView urlListView;
		private ColumnHeader columnHeader3;
		private TabPage tabPage5;
		private StockPanel stockPanel1;
		private TabPage tabPage7;
		/// <summary>
		/// Loaded on demand from its VisibleChanged handler, not at start-up.
		/// </summary>
		private WebBrowser taobaoWebBrowser;
		private TabPage tabPage2;
		private ListView groupListView;
		private ColumnHeader columnHeader2;
		private ToolStrip groupToolStrip;
		private TabPage tabPage1;
		private ListView userListView;
		private ColumnHeader columnHeader1;
		private TabControl tabControl;
		private System.ComponentModel.IContainer components;

		#region API
		
		/// <summary>
		/// Created in InitMainControl during load. Sending, quitting groups, reading the user list
		/// and reading own info all go through it, and FormClosing closes it.
		/// </summary>
		private MainControl m_MainControl=null;
		/// <summary>
		/// Non-null only while the settings window is open. ShowConfigurationForm reuses it and
		/// OnConfigFormClosed clears it, so at most one settings window exists.
		/// </summary>
		private ConfigurationForm m_ConfigForm=null;
		/// <summary>
		/// Same single-instance pattern as the settings window, cleared by OnAboutFormClosed.
		/// </summary>
		private AboutDialog m_AboutDlg=null;
		/// <summary>
		/// Single instance of the create-group window, cleared in AddGroupFormClosed whether or not
		/// a group was created.
		/// </summary>
		private AddGroupForm m_AddGroupForm=null;
		private ToolStripSeparator toolStripMenuItem3;
		private ToolStripMenuItem toolStripMenuItemRealName;
		private TabPage tabPage4;
		private ListView toolsListView;
		private ImageList toolsImageList;
		/// <summary>
		/// Single instance of the add-link window, cleared in OnLinkFormClosed.
		/// </summary>
		private LinkForm m_LinkForm=null;
		
		/// <summary>
		/// Every open ChatForm, private or group. AddNewChatForm adds to it; OnChatFormClosing and
		/// CloseGroupChatForm remove from it. Lock its SyncRoot before the message list's.
		/// </summary>
		private ArrayList m_ChatFormList=null;
		/// <summary>
		/// Received messages not yet handed to a chat window, oldest first. While it is non-empty
		/// the tray icon blinks and its tooltip shows the unread count.
		/// </summary>
		private ArrayList m_MessageList=null;

		/// <summary>
		/// The two tray icon frames. ChangeIconFace tells which one is showing by reference
		/// comparison, so the tray icon is set only to one of these two instances after Init.
		/// </summary>
		private Icon m_EMIcon0=null;
		private Icon m_EMIcon1=null;
		
		/// <summary>
		/// Keyword-to-link pairs from GetADKeywords, passed to every new ChatForm. The table stays
		/// empty if the download fails.
		/// </summary>
		private Hashtable m_ADKeywords=null;
		/// <summary>
		/// Text-to-link pairs from a second downloaded list, also passed to every new ChatForm.
		/// </summary>
		private Hashtable m_LinkADList=null;

		#endregion API		

		#region 窗体代码

		public MainForm()
		{
			//
			// Windows 窗体设计器支持所必需的
			//
			InitializeComponent();
		}

		/// <summary>
		/// 清理所有正在使用的资源。
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows 窗体设计器生成的代码
		/// <summary>
		/// 设计器支持所需的方法 - 不要使用代码编辑器修改
		/// 此方法的内容。
		/// </summary>
		private void InitializeComponent()
		{
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainForm));
            System.Windows.Forms.ListViewGroup listViewGroup18 = new System.Windows.Forms.ListViewGroup("我的收藏", System.Windows.Forms.HorizontalAlignment.Left);
            System.Windows.Forms.ListViewGroup listViewGroup19 = new System.Windows.Forms.ListViewGroup("局域网群", System.Windows.Forms.HorizontalAlignment.Left);
            System.Windows.Forms.ListViewGroup listViewGroup20 = new System.Windows.Forms.ListViewGroup("讨论组", System.Windows.Forms.HorizontalAlignment.Left);
            System.Windows.Forms.ListViewGroup listViewGroup21 = new System.Windows.Forms.ListViewGroup("在线用户", System.Windows.Forms.HorizontalAlignment.Left);
            System.Windows.Forms.ListViewGroup listViewGroup22 = new System.Windows.Forms.ListViewGroup("系统工具", System.Windows.Forms.HorizontalAlignment.Left);
            System.Windows.Forms.ListViewItem listViewItem30 = new System.Windows.Forms.ListViewItem("自动关机小工具", 0);
            this.statusStrip = new System.Windows.Forms.StatusStrip();
            this.autoReplyLabel = new System.Windows.Forms.ToolStripStatusLabel();
            this.myStatusLabel = new System.Windows.Forms.ToolStripStatusLabel();
            this.contextMenuStripUserListView = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.toolStripMenuItemLargeFace = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItemSmallFace = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem3 = new System.Windows.Forms.ToolStripSeparator();
            this.toolStripMenuItemRealName = new System.Windows.Forms.ToolStripMenuItem();
            this.userFaceList = new System.Windows.Forms.ImageList(this.components);
            this.contextMenuGroupListView = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.toolStripMenuItemCreateGroup = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItemDeleteGroup = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem2 = new System.Windows.Forms.ToolStripSeparator();
            this.toolStripMenuItemJoinGroup = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItemExitGroup = new System.Windows.Forms.ToolStripMenuItem();
            this.groupImageList = new System.Windows.Forms.ImageList(this.components);
            this.contextMenuStripUrlListView = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.toolStripMenuItemAddUrl = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItemDeleteUrl = new System.Windows.Forms.ToolStripMenuItem();
            this.controlImageList = new System.Windows.Forms.ImageList(this.components);
            this.toolTip = new System.Windows.Forms.ToolTip(this.components);
            this.menuStrip = new System.Windows.Forms.MenuStrip();
            this.MainMenu = new System.Windows.Forms.ToolStripMenuItem();
            this.configurationMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.skinMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.noSkinToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.calmnessToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.deepCyanToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.diamondBlueToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.eighteenToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.emeraldToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.glassBrownToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.longhornToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.macOSToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.midsummerToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.mP10ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.mSNToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.oneBlueToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.pageToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.realOneToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.silverToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.sportsBlackToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.steelBlackToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.vista1ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.vista2ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.warmToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.waveToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.xPSilverToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.hideWndToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.aboutMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItemSplit1 = new System.Windows.Forms.ToolStripSeparator();
            this.exitMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.timerForNotice = new System.Windows.Forms.Timer(this.components);
            this.notifyIcon = new System.Windows.Forms.NotifyIcon(this.components);
            this.contextMenuStripNotifyIcon = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.toolStripMenuItemConfiguration = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItemShowWnd = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItemHideWnd = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItemAbout = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem1 = new System.Windows.Forms.ToolStripSeparator();
            this.toolStripMenuItemExit = new System.Windows.Forms.ToolStripMenuItem();
            this.skinEngine1 = new Sunisoft.IrisSkin.SkinEngine(((System.ComponentModel.Component)(this)));
            this.tabPage3 = new System.Windows.Forms.TabPage();
            this.urlToolStrip = new System.Windows.Forms.ToolStrip();
            this.urlListView = new System.Windows.Forms.ListView();
            this.columnHeader3 = new System.Windows.Forms.ColumnHeader();
            this.tabPage5 = new System.Windows.Forms.TabPage();
            this.stockPanel1 = new StockPanel();
            this.tabPage7 = new System.Windows.Forms.TabPage();
            this.taobaoWebBrowser = new System.Windows.Forms.WebBrowser();
            this.tabPage2 = new System.Windows.Forms.TabPage();
            this.groupListView = new System.Windows.Forms.ListView();
            this.columnHeader2 = new System.Windows.Forms.ColumnHeader();
            this.groupToolStrip = new System.Windows.Forms.ToolStrip();
            this.tabPage1 = new System.Windows.Forms.TabPage();
            this.userListView = new System.Windows.Forms.ListView();
            this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
            this.tabControl = new System.Windows.Forms.TabControl();
            this.tabPage4 = new System.Windows.Forms.TabPage();
            this.toolsListView = new System.Windows.Forms.ListView();
            this.toolsImageList = new System.Windows.Forms.ImageList(this.components);
            this.statusStrip.SuspendLayout();
            this.contextMenuStripUserListView.SuspendLayout();
            this.contextMenuGroupListView.SuspendLayout();
            this.contextMenuStripUrlListView.SuspendLayout();
            this.menuStrip.SuspendLayout();
            this.contextMenuStripNotifyIcon.SuspendLayout();
            this.tabPage3.SuspendLayout();
            this.tabPage5.SuspendLayout();
            this.tabPage7.SuspendLayout();
            this.tabPage2.SuspendLayout();
            this.tabPage1.SuspendLayout();
            this.tabControl.SuspendLayout();
            this.tabPage4.SuspendLayout();
            this.SuspendLayout();
            // 
            // statusStrip
            // 
            this.statusStrip.Font = new System.Drawing.Font("SimSun", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.statusStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.autoReplyLabel});
            this.statusStrip.Location = new System.Drawing.Point(0, 474);
            this.statusStrip.Name = "statusStrip";
            this.statusStrip.Size = new System.Drawing.Size(193, 22);
            this.statusStrip.TabIndex = 1;
            this.statusStrip.Text = "statusStrip1";
            this.statusStrip.Visible = false;
            // 
            // autoReplyLabel
            // 
            this.autoReplyLabel.IsLink = true;
            this.autoReplyLabel.Name = "autoReplyLabel";
            this.autoReplyLabel.Size = new System.Drawing.Size(178, 17);
            this.autoReplyLabel.Spring = true;
            this.autoReplyLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.autoReplyLabel.Click += new System.EventHandler(this.autoReplyLabel_Click);
            // 
            // myStatusLabel
            // 
            this.myStatusLabel.Name = "myStatusLabel";
            this.myStatusLabel.Size = new System.Drawing.Size(0, 17);
            // 
            // contextMenuStripUserListView
            // 
            this.contextMenuStripUserListView.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripMenuItemLargeFace,
            this.toolStripMenuItemSmallFace,
            this.toolStripMenuItem3,
            this.toolStripMenuItemRealName});
            this.contextMenuStripUserListView.Name = "contextMenuStripUserListView";
            this.contextMenuStripUserListView.Size = new System.Drawing.Size(122, 76);
            this.contextMenuStripUserListView.Opening += new System.ComponentModel.CancelEventHandler(this.contextMenuStripUserListView_Opening);
            // 
            // toolStripMenuItemLargeFace
            // 
            this.toolStripMenuItemLargeFace.Name = "toolStripMenuItemLargeFace";
            this.toolStripMenuItemLargeFace.Size = new System.Drawing.Size(121, 22);
            this.toolStripMenuItemLargeFace.Text = "大头像(&L)";
            this.toolStripMenuItemLargeFace.Click += new System.EventHandler(this.toolStripMenuItemLargeFace_Click);
            // 
            // toolStripMenuItemSmallFace
            // 
            this.toolStripMenuItemSmallFace.Name = "toolStripMenuItemSmallFace";
            this.toolStripMenuItemSmallFace.Size = new System.Drawing.Size(121, 22);
            this.toolStripMenuItemSmallFace.Text = "小头像(&S)";
            this.toolStripMenuItemSmallFace.Click += new System.EventHandler(this.toolStripMenuItemSmallFace_Click);
            // 
            // toolStripMenuItem3
            // 
            this.toolStripMenuItem3.Name = "toolStripMenuItem3";
            this.toolStripMenuItem3.Size = new System.Drawing.Size(118, 6);
            // 
            // toolStripMenuItemRealName
            // 
            this.toolStripMenuItemRealName.Name = "toolStripMenuItemRealName";
            this.toolStripMenuItemRealName.Size = new System.Drawing.Size(121, 22);
            this.toolStripMenuItemRealName.Text = "用户实名";
            this.toolStripMenuItemRealName.Click += new System.EventHandler(this.toolStripMenuItemRealName_Click);
            // 
            // userFaceList
            // 
            this.userFaceList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("userFaceList.ImageStream")));
            this.userFaceList.TransparentColor = System.Drawing.Color.Gray;
            this.userFaceList.Images.SetKeyName(0, "");
            this.userFaceList.Images.SetKeyName(1, "");
            this.userFaceList.Images.SetKeyName(2, "");
            this.userFaceList.Images.SetKeyName(3, "");
            this.userFaceList.Images.SetKeyName(4, "");
            this.userFaceList.Images.SetKeyName(5, "");
            this.userFaceList.Images.SetKeyName(6, "");
            this.userFaceList.Images.SetKeyName(7, "");
            this.userFaceList.Images.SetKeyName(8, "");
            this.userFaceList.Images.SetKeyName(9, "");
            this.userFaceList.Images.SetKeyName(10, "");
            this.userFaceList.Images.SetKeyName(11, "");
            this.userFaceList.Images.SetKeyName(12, "");
            this.userFaceList.Images.SetKeyName(13, "");
            this.userFaceList.Images.SetKeyName(14, "");
            this.userFaceList.Images.SetKeyName(15, "");
            this.userFaceList.Images.SetKeyName(16, "");
            this.userFaceList.Images.SetKeyName(17, "");
            this.userFaceList.Images.SetKeyName(18, "");
            this.userFaceList.Images.SetKeyName(19, "");
            this.userFaceList.Images.SetKeyName(20, "");
            this.userFaceList.Images.SetKeyName(21, "");
            this.userFaceList.Images.SetKeyName(22, "");
            this.userFaceList.Images.SetKeyName(23, "");
            this.userFaceList.Images.SetKeyName(24, "");
            this.userFaceList.Images.SetKeyName(25, "");
            this.userFaceList.Images.SetKeyName(26, "");
            this.userFaceList.Images.SetKeyName(27, "");
            this.userFaceList.Images.SetKeyName(28, "");
            this.userFaceList.Images.SetKeyName(29, "");
            this.userFaceList.Images.SetKeyName(30, "");
            this.userFaceList.Images.SetKeyName(31, "");
            this.userFaceList.Images.SetKeyName(32, "");
            this.userFaceList.Images.SetKeyName(33, "");
            this.userFaceList.Images.SetKeyName(34, "");
            this.userFaceList.Images.SetKeyName(35, "");
            this.userFaceList.Images.SetKeyName(36, "");
            this.userFaceList.Images.SetKeyName(37, "");
            this.userFaceList.Images.SetKeyName(38, "");
            this.userFaceList.Images.SetKeyName(39, "");
            this.userFaceList.Images.SetKeyName(40, "");
            this.userFaceList.Images.SetKeyName(41, "");
            this.userFaceList.Images.SetKeyName(42, "");
            this.userFaceList.Images.SetKeyName(43, "");
            this.userFaceList.Images.SetKeyName(44, "");
            this.userFaceList.Images.SetKeyName(45, "");
            this.userFaceList.Images.SetKeyName(46, "");
            this.userFaceList.Images.SetKeyName(47, "");
            this.userFaceList.Images.SetKeyName(48, "");
            this.userFaceList.Images.SetKeyName(49, "");
            this.userFaceList.Images.SetKeyName(50, "");
            this.userFaceList.Images.SetKeyName(51, "");
            this.userFaceList.Images.SetKeyName(52, "");
            this.userFaceList.Images.SetKeyName(53, "");
            this.userFaceList.Images.SetKeyName(54, "");
            this.userFaceList.Images.SetKeyName(55, "");
            this.userFaceList.Images.SetKeyName(56, "");
            this.userFaceList.Images.SetKeyName(57, "");
            this.userFaceList.Images.SetKeyName(58, "");
            this.userFaceList.Images.SetKeyName(59, "");
            this.userFaceList.Images.SetKeyName(60, "");
            this.userFaceList.Images.SetKeyName(61, "");
            this.userFaceList.Images.SetKeyName(62, "");
            this.userFaceList.Images.SetKeyName(63, "");
            this.userFaceList.Images.SetKeyName(64, "");
            this.userFaceList.Images.SetKeyName(65, "");
            this.userFaceList.Images.SetKeyName(66, "");
            this.userFaceList.Images.SetKeyName(67, "");
            this.userFaceList.Images.SetKeyName(68, "");
            this.userFaceList.Images.SetKeyName(69, "");
            this.userFaceList.Images.SetKeyName(70, "");
            this.userFaceList.Images.SetKeyName(71, "");
            this.userFaceList.Images.SetKeyName(72, "");
            this.userFaceList.Images.SetKeyName(73, "");
            this.userFaceList.Images.SetKeyName(74, "");
            this.userFaceList.Images.SetKeyName(75, "");
            this.userFaceList.Images.SetKeyName(76, "");
            this.userFaceList.Images.SetKeyName(77, "");
            this.userFaceList.Images.SetKeyName(78, "");
            this.userFaceList.Images.SetKeyName(79, "");
            this.userFaceList.Images.SetKeyName(80, "");
            this.userFaceList.Images.SetKeyName(81, "");
            this.userFaceList.Images.SetKeyName(82, "");
            this.userFaceList.Images.SetKeyName(83, "");
            this.userFaceList.Images.SetKeyName(84, "");
            this.userFaceList.Images.SetKeyName(85, "");
            this.userFaceList.Images.SetKeyName(86, "20060208015047(12)_2006020801504812.gif");
            this.userFaceList.Images.SetKeyName(87, "20060208015047(13)_2006020801504813.gif");
            this.userFaceList.Images.SetKeyName(88, "20060208015047(14)_2006020801504814.gif");
            this.userFaceList.Images.SetKeyName(89, "20060208015047(15)_2006020801504815.gif");
            this.userFaceList.Images.SetKeyName(90, "20060208015047(16)_2006020801504816.gif");
            this.userFaceList.Images.SetKeyName(91, "20060208015047(17)_2006020801504817.gif");
            this.userFaceList.Images.SetKeyName(92, "20060208015047(18)_2006020801504818.gif");
            this.userFaceList.Images.SetKeyName(93, "20060208015047(19)_2006020801504819.gif");
            this.userFaceList.Images.SetKeyName(94, "20060208015047(20)_2006020801504820.gif");
            this.userFaceList.Images.SetKeyName(95, "20060208015047(21)_2006020801504821.gif");
            this.userFaceList.Images.SetKeyName(96, "20060208015047(22)_2006020801504822.gif");
            this.userFaceList.Images.SetKeyName(97, "20060208015047(23)_2006020801504823.gif");
            this.userFaceList.Images.SetKeyName(98, "20060208015047(24)_2006020801504824.gif");
            this.userFaceList.Images.SetKeyName(99, "20060208015047(25)_2006020801504825.gif");
            this.userFaceList.Images.SetKeyName(100, "20060208015047(1)_200602080150481.gif");
            this.userFaceList.Images.SetKeyName(101, "20060208015047(2)_200602080150482.gif");
            this.userFaceList.Images.SetKeyName(102, "20060208015047(3)_200602080150483.gif");
            this.userFaceList.Images.SetKeyName(103, "20060208015047(4)_200602080150484.gif");
            this.userFaceList.Images.SetKeyName(104, "20060208015047(5)_200602080150485.gif");
            this.userFaceList.Images.SetKeyName(105, "20060208015047(6)_200602080150486.gif");
            this.userFaceList.Images.SetKeyName(106, "20060208015047(7)_200602080150487.gif");
            this.userFaceList.Images.SetKeyName(107, "20060208015047(8)_200602080150488.gif");
            this.userFaceList.Images.SetKeyName(108, "20060208015047(9)_200602080150489.gif");
            this.userFaceList.Images.SetKeyName(109, "20060208015047(10)_2006020801504810.gif");
            this.userFaceList.Images.SetKeyName(110, "20060208015047(11)_2006020801504811.gif");
            this.userFaceList.Images.SetKeyName(111, "20060118035902(9)_200601180359049.gif");
            this.userFaceList.Images.SetKeyName(112, "20060118035902(1)_200601180359041.gif");
            this.userFaceList.Images.SetKeyName(113, "20060118035902(2)_200601180359042.gif");
            this.userFaceList.Images.SetKeyName(114, "20060118035902(3)_200601180359043.gif");
            this.userFaceList.Images.SetKeyName(115, "20060118035902(4)_200601180359044.gif");
            this.userFaceList.Images.SetKeyName(116, "20060118035902(5)_200601180359045.gif");
            this.userFaceList.Images.SetKeyName(117, "20060118035902(6)_200601180359046.gif");
            this.userFaceList.Images.SetKeyName(118, "20051023112745514.jpg");
            this.userFaceList.Images.SetKeyName(119, "20051023112745736.jpg");
            this.userFaceList.Images.SetKeyName(120, "20051023112745907.jpg");
            this.userFaceList.Images.SetKeyName(121, "20051023112746161.jpg");
            this.userFaceList.Images.SetKeyName(122, "20051023112746346.jpg");
            this.userFaceList.Images.SetKeyName(123, "20051023112746911.jpg");
            this.userFaceList.Images.SetKeyName(124, "20051023112747374.jpg");
            this.userFaceList.Images.SetKeyName(125, "20051023112747781.jpg");
            this.userFaceList.Images.SetKeyName(126, "20051023112748864.jpg");
            this.userFaceList.Images.SetKeyName(127, "20051023112748956.jpg");
            this.userFaceList.Images.SetKeyName(128, "20051023112749385.jpg");
            this.userFaceList.Images.SetKeyName(129, "20051023112845182.gif");
            this.userFaceList.Images.SetKeyName(130, "20051023112845347.gif");
            this.userFaceList.Images.SetKeyName(131, "20051023112845713.gif");
            this.userFaceList.Images.SetKeyName(132, "20051023112845961.gif");
            this.userFaceList.Images.SetKeyName(133, "20051023112846875.gif");
            this.userFaceList.Images.SetKeyName(134, "20051023104920977.jpg");
            this.userFaceList.Images.SetKeyName(135, "20051023105029481.jpg");
            this.userFaceList.Images.SetKeyName(136, "20051023105029966.jpg");
            this.userFaceList.Images.SetKeyName(137, "20051023105031639.jpg");
            this.userFaceList.Images.SetKeyName(138, "20051023110911447.jpg");
            this.userFaceList.Images.SetKeyName(139, "20051023111719921.jpg");
            this.userFaceList.Images.SetKeyName(140, "20051023112537578.jpg");
            this.userFaceList.Images.SetKeyName(141, "20060112171353(7)_200601121713537.jpg");
            this.userFaceList.Images.SetKeyName(142, "20060112171353(8)_200601121713538.jpg");
            this.userFaceList.Images.SetKeyName(143, "20060112171353(9)_200601121713539.jpg");
            this.userFaceList.Images.SetKeyName(144, "20060112171353(2)_200601121713532.jpg");
            this.userFaceList.Images.SetKeyName(145, "20060112171353(3)_200601121713533.jpg");
            this.userFaceList.Images.SetKeyName(146, "20060112171353(4)_200601121713534.jpg");
            this.userFaceList.Images.SetKeyName(147, "20060112171353(5)_200601121713535.jpg");
            this.userFaceList.Images.SetKeyName(148, "20060112171353(6)_200601121713536.jpg");
            this.userFaceList.Images.SetKeyName(149, "Image1.gif");
            this.userFaceList.Images.SetKeyName(150, "Image2.gif");
            this.userFaceList.Images.SetKeyName(151, "Image3.gif");
            this.userFaceList.Images.SetKeyName(152, "Image4.gif");
            this.userFaceList.Images.SetKeyName(153, "Image5.gif");
            this.userFaceList.Images.SetKeyName(154, "Image6.gif");
            this.userFaceList.Images.SetKeyName(155, "Image7.gif");
            this.userFaceList.Images.SetKeyName(156, "Image8.gif");
            this.userFaceList.Images.SetKeyName(157, "Image9.gif");
            this.userFaceList.Images.SetKeyName(158, "Image10.gif");
            this.userFaceList.Images.SetKeyName(159, "Image11.gif");
            this.userFaceList.Images.SetKeyName(160, "Image12.gif");
            this.userFaceList.Images.SetKeyName(161, "Image13.gif");
            this.userFaceList.Images.SetKeyName(162, "Image14.gif");
            this.userFaceList.Images.SetKeyName(163, "Image15.gif");
            this.userFaceList.Images.SetKeyName(164, "Image16.gif");
            this.userFaceList.Images.SetKeyName(165, "Image17.gif");
            this.userFaceList.Images.SetKeyName(166, "Image18.gif");
            this.userFaceList.Images.SetKeyName(167, "Image19.gif");
            this.userFaceList.Images.SetKeyName(168, "Image20.gif");
            this.userFaceList.Images.SetKeyName(169, "Image21.gif");
            this.userFaceList.Images.SetKeyName(170, "Image22.gif");
            this.userFaceList.Images.SetKeyName(171, "Image23.gif");
            this.userFaceList.Images.SetKeyName(172, "Image24.gif");
            this.userFaceList.Images.SetKeyName(173, "Image25.gif");
            this.userFaceList.Images.SetKeyName(174, "Image26.gif");
            this.userFaceList.Images.SetKeyName(175, "Image27.gif");
            this.userFaceList.Images.SetKeyName(176, "Image28.gif");
            this.userFaceList.Images.SetKeyName(177, "Image29.gif");
            this.userFaceList.Images.SetKeyName(178, "Image30.gif");
            this.userFaceList.Images.SetKeyName(179, "Image31.gif");
            this.userFaceList.Images.SetKeyName(180, "Image32.gif");
            this.userFaceList.Images.SetKeyName(181, "Image33.gif");
            this.userFaceList.Images.SetKeyName(182, "Image34.gif");
            this.userFaceList.Images.SetKeyName(183, "Image35.gif");
            this.userFaceList.Images.SetKeyName(184, "Image36.gif");
            this.userFaceList.Images.SetKeyName(185, "Image37.gif");
            this.userFaceList.Images.SetKeyName(186, "Image38.gif");
            this.userFaceList.Images.SetKeyName(187, "Image39.gif");
            this.userFaceList.Images.SetKeyName(188, "Image40.gif");
            this.userFaceList.Images.SetKeyName(189, "Image41.gif");
            this.userFaceList.Images.SetKeyName(190, "Image42.gif");
            this.userFaceList.Images.SetKeyName(191, "Image43.gif");
            this.userFaceList.Images.SetKeyName(192, "Image44.gif");
            this.userFaceList.Images.SetKeyName(193, "Image45.gif");
            this.userFaceList.Images.SetKeyName(194, "Image46.gif");
            this.userFaceList.Images.SetKeyName(195, "Image47.gif");
            this.userFaceList.Images.SetKeyName(196, "Image48.gif");
            this.userFaceList.Images.SetKeyName(197, "Image49.gif");
            this.userFaceList.Images.SetKeyName(198, "Image50.gif");
            this.userFaceList.Images.SetKeyName(199, "Image51.gif");
            this.userFaceList.Images.SetKeyName(200, "Image52.gif");
            this.userFaceList.Images.SetKeyName(201, "Image53.gif");
            this.userFaceList.Images.SetKeyName(202, "Image54.gif");
            this.userFaceList.Images.SetKeyName(203, "Image55.gif");
            this.userFaceList.Images.SetKeyName(204, "Image56.gif");
            this.userFaceList.Images.SetKeyName(205, "Image57.gif");
            this.userFaceList.Images.SetKeyName(206, "Image58.gif");
            this.userFaceList.Images.SetKeyName(207, "Image59.gif");
            this.userFaceList.Images.SetKeyName(208, "Image60.gif");
            this.userFaceList.Images.SetKeyName(209, "20051031110046(35)_2005103111005135.jpg");
            this.userFaceList.Images.SetKeyName(210, "20051031110046(38)_2005103111005138.jpg");
            this.userFaceList.Images.SetKeyName(211, "20051031110046(39)_2005103111005139.jpg");
            this.userFaceList.Images.SetKeyName(212, "20051031110046(1)_200510311100511.jpg");
            this.userFaceList.Images.SetKeyName(213, "20051031110046(5)_200510311100515.jpg");
            this.userFaceList.Images.SetKeyName(214, "20051031110046(6)_200510311100516.jpg");
            this.userFaceList.Images.SetKeyName(215, "20051031110046(9)_200510311100519.jpg");
            this.userFaceList.Images.SetKeyName(216, "20051031110046(11)_2005103111005111.jpg");
            this.userFaceList.Images.SetKeyName(217, "20051031110046(12)_2005103111005112.jpg");
            this.userFaceList.Images.SetKeyName(218, "20051031110046(13)_2005103111005113.jpg");
            this.userFaceList.Images.SetKeyName(219, "20051031110046(14)_2005103111005114.jpg");
            this.userFaceList.Images.SetKeyName(220, "20051031110046(15)_2005103111005115.jpg");
            this.userFaceList.Images.SetKeyName(221, "20051031110046(16)_2005103111005116.jpg");
            this.userFaceList.Images.SetKeyName(222, "20051031110046(17)_2005103111005117.jpg");
            this.userFaceList.Images.SetKeyName(223, "20051031110046(18)_2005103111005118.jpg");
            this.userFaceList.Images.SetKeyName(224, "20051031110046(19)_2005103111005119.jpg");
            this.userFaceList.Images.SetKeyName(225, "20051031110046(20)_2005103111005120.jpg");
            this.userFaceList.Images.SetKeyName(226, "20051031110046(21)_2005103111005121.jpg");
            this.userFaceList.Images.SetKeyName(227, "20051031110046(22)_2005103111005122.jpg");
            this.userFaceList.Images.SetKeyName(228, "20051031110046(23)_2005103111005123.jpg");
            this.userFaceList.Images.SetKeyName(229, "20051031110046(24)_2005103111005124.jpg");
            this.userFaceList.Images.SetKeyName(230, "20051031110046(25)_2005103111005125.jpg");
            this.userFaceList.Images.SetKeyName(231, "20051031110046(26)_2005103111005126.jpg");
            this.userFaceList.Images.SetKeyName(232, "20051031110046(27)_2005103111005127.jpg");
            this.userFaceList.Images.SetKeyName(233, "20051031110046(28)_2005103111005128.jpg");
            this.userFaceList.Images.SetKeyName(234, "20051031110046(29)_2005103111005129.jpg");
            this.userFaceList.Images.SetKeyName(235, "20051031110046(30)_2005103111005130.jpg");
            this.userFaceList.Images.SetKeyName(236, "20051031110046(31)_2005103111005131.jpg");
            this.userFaceList.Images.SetKeyName(237, "20051031110046(32)_2005103111005132.jpg");
            this.userFaceList.Images.SetKeyName(238, "20051031110046(33)_2005103111005133.jpg");
            this.userFaceList.Images.SetKeyName(239, "20051031110046(36)_2005103111005136.jpg");
            this.userFaceList.Images.SetKeyName(240, "EMIcon1.ico");
            // 
            // contextMenuGroupListView
            // 
            this.contextMenuGroupListView.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripMenuItemCreateGroup,
            this.toolStripMenuItemDeleteGroup,
            this.toolStripMenuItem2,
            this.toolStripMenuItemJoinGroup,
            this.toolStripMenuItemExitGroup});
            this.contextMenuGroupListView.Name = "contextMenuGroupListView";
            this.contextMenuGroupListView.Size = new System.Drawing.Size(147, 98);
            this.contextMenuGroupListView.Opening += new System.ComponentModel.CancelEventHandler(this.contextMenuGroupListView_Opening);
            // 
            // toolStripMenuItemCreateGroup
            // 
            this.toolStripMenuItemCreateGroup.Name = "toolStripMenuItemCreateGroup";
            this.toolStripMenuItemCreateGroup.Size = new System.Drawing.Size(146, 22);
            this.toolStripMenuItemCreateGroup.Text = "创建讨论组(&C)";
            this.toolStripMenuItemCreateGroup.Click += new System.EventHandler(this.toolStripMenuItemCreateGroup_Click);
            // 
            // toolStripMenuItemDeleteGroup
            // 
            this.toolStripMenuItemDeleteGroup.Name = "toolStripMenuItemDeleteGroup";
            this.toolStripMenuItemDeleteGroup.Size = new System.Drawing.Size(146, 22);
            this.toolStripMenuItemDeleteGroup.Text = "删除讨论组(&D)";
            this.toolStripMenuItemDeleteGroup.Click += new System.EventHandler(this.toolStripMenuItemDeleteGroup_Click);
            // 
            // toolStripMenuItem2
            // 
            this.toolStripMenuItem2.Name = "toolStripMenuItem2";
            this.toolStripMenuItem2.Size = new System.Drawing.Size(143, 6);
            // 
            // toolStripMenuItemJoinGroup
            // 
            this.toolStripMenuItemJoinGroup.Name = "toolStripMenuItemJoinGroup";
            this.toolStripMenuItemJoinGroup.Size = new System.Drawing.Size(146, 22);
            this.toolStripMenuItemJoinGroup.Text = "加入讨论组(&J)";
            this.toolStripMenuItemJoinGroup.Click += new System.EventHandler(this.toolStripMenuItemJoinGroup_Click);
            // 
            // toolStripMenuItemExitGroup
            // 
            this.toolStripMenuItemExitGroup.Name = "toolStripMenuItemExitGroup";
            this.toolStripMenuItemExitGroup.Size = new System.Drawing.Size(146, 22);
            this.toolStripMenuItemExitGroup.Text = "退出讨论组(&X)";
            this.toolStripMenuItemExitGroup.Click += new System.EventHandler(this.toolStripMenuItemExitGroup_Click);
            // 
            // groupImageList
            // 
            this.groupImageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("groupImageList.ImageStream")));
            this.groupImageList.TransparentColor = System.Drawing.Color.Transparent;
            this.groupImageList.Images.SetKeyName(0, "");
            this.groupImageList.Images.SetKeyName(1, "");
            this.groupImageList.Images.SetKeyName(2, "EMIcon1.ico");
            this.groupImageList.Images.SetKeyName(3, "");
            // 
            // contextMenuStripUrlListView
            // 
            this.contextMenuStripUrlListView.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripMenuItemAddUrl,
            this.toolStripMenuItemDeleteUrl});
            this.contextMenuStripUrlListView.Name = "contextMenuStripUrlListView";
            this.contextMenuStripUrlListView.Size = new System.Drawing.Size(135, 48);
            this.contextMenuStripUrlListView.Opening += new System.ComponentModel.CancelEventHandler(this.contextMenuStripUrlListView_Opening);
            // 
            // toolStripMenuItemAddUrl
            // 
            this.toolStripMenuItemAddUrl.Name = "toolStripMenuItemAddUrl";
            this.toolStripMenuItemAddUrl.Size = new System.Drawing.Size(134, 22);
            this.toolStripMenuItemAddUrl.Text = "添加网址(&A)";
            this.toolStripMenuItemAddUrl.Click += new System.EventHandler(this.toolStripMenuItemAddUrl_Click);
            // 
            // toolStripMenuItemDeleteUrl
            // 
            this.toolStripMenuItemDeleteUrl.Name = "toolStripMenuItemDeleteUrl";
            this.toolStripMenuItemDeleteUrl.Size = new System.Drawing.Size(134, 22);
            this.toolStripMenuItemDeleteUrl.Text = "删除网址(&D)";
            this.toolStripMenuItemDeleteUrl.Click += new System.EventHandler(this.toolStripMenuItemDeleteUrl_Click);
            // 
            // controlImageList
            // 
            this.controlImageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("controlImageList.ImageStream")));
            this.controlImageList.TransparentColor = System.Drawing.Color.Transparent;
            this.controlImageList.Images.SetKeyName(0, "team2.gif");
            this.controlImageList.Images.SetKeyName(1, "userlist.gif");
            this.controlImageList.Images.SetKeyName(2, "url.gif");
            this.controlImageList.Images.SetKeyName(3, "EMIcon1.ico");
            this.controlImageList.Images.SetKeyName(4, "CLOCK05.ICO");
            this.controlImageList.Images.SetKeyName(5, "corel8.ico");
            this.controlImageList.Images.SetKeyName(6, "166.ICO");
            this.controlImageList.Images.SetKeyName(7, "Chart2.ico");
            this.controlImageList.Images.SetKeyName(8, "taobao1.ico");
            this.controlImageList.Images.SetKeyName(9, "AR_MYDOC.ICO");
            // 
            // toolTip
            // 
            this.toolTip.AutoPopDelay = 5000;
            this.toolTip.InitialDelay = 500;
            this.toolTip.ReshowDelay = 100;
            this.toolTip.ShowAlways = true;
            this.toolTip.ToolTipTitle = "用户信息";
            // 
            // menuStrip
            // 
            this.menuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.MainMenu});
            this.menuStrip.Location = new System.Drawing.Point(0, 0);
            this.menuStrip.Name = "menuStrip";
            this.menuStrip.Size = new System.Drawing.Size(242, 24);
            this.menuStrip.TabIndex = 3;
            this.menuStrip.Text = "menuStrip1";
            // 
            // MainMenu
            // 
            this.MainMenu.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.configurationMenuItem,
            this.skinMenuItem,
            this.hideWndToolStripMenuItem,
            this.aboutMenuItem,
            this.toolStripMenuItemSplit1,
            this.exitMenuItem});
            this.MainMenu.Name = "MainMenu";
            this.MainMenu.Size = new System.Drawing.Size(58, 20);
            this.MainMenu.Text = "菜单(&M)";
            // 
            // configurationMenuItem
            // 
            this.configurationMenuItem.Name = "configurationMenuItem";
            this.configurationMenuItem.Size = new System.Drawing.Size(115, 22);
            this.configurationMenuItem.Text = "设置(&S)...";
            this.configurationMenuItem.Click += new System.EventHandler(this.configurationMenuItem_Click);
            // 
            // skinMenuItem
            // 
            this.skinMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.noSkinToolStripMenuItem,
            this.calmnessToolStripMenuItem,
            this.deepCyanToolStripMenuItem,
            this.diamondBlueToolStripMenuItem,
            this.eighteenToolStripMenuItem,
            this.emeraldToolStripMenuItem,
            this.glassBrownToolStripMenuItem,
            this.longhornToolStripMenuItem,
            this.macOSToolStripMenuItem,
            this.midsummerToolStripMenuItem,
            this.mP10ToolStripMenuItem,
            this.mSNToolStripMenuItem,
            this.oneBlueToolStripMenuItem,
            this.pageToolStripMenuItem,
            this.realOneToolStripMenuItem,
            this.silverToolStripMenuItem,
            this.sportsBlackToolStripMenuItem,
            this.steelBlackToolStripMenuItem,
            this.vista1ToolStripMenuItem,
            this.vista2ToolStripMenuItem,
            this.warmToolStripMenuItem,
            this.waveToolStripMenuItem,
            this.xPSilverToolStripMenuItem});
            this.skinMenuItem.Name = "skinMenuItem";
            this.skinMenuItem.Size = new System.Drawing.Size(115, 22);
            this.skinMenuItem.Text = "皮肤(&P)";
            this.skinMenuItem.DropDownItemClicked += new System.Windows.Forms.ToolStripItemClickedEventHandler(this.skinMenuItem_DropDownItemClicked);
            // 
            // noSkinToolStripMenuItem
            // 
            this.noSkinToolStripMenuItem.CheckOnClick = true;
            this.noSkinToolStripMenuItem.Name = "noSkinToolStripMenuItem";
            this.noSkinToolStripMenuItem.Size = new System.Drawing.Size(137, 22);
            this.noSkinToolStripMenuItem.Text = "None";
            this.noSkinToolStripMenuItem.Click += new System.EventHandler(this.noSkinToolStripMenuItem_Click);
            // 
            // calmnessToolStripMenuItem
            // 
            this.calmnessToolStripMenuItem.CheckOnClick = true;
            this.calmnessToolStripMenuItem.MergeIndex = 1;
            this.calmnessToolStripMenuItem.Name = "calmnessToolStripMenuItem";
            this.calmnessToolStripMenuItem.Size = new System.Drawing.Size(137, 22);
            this.calmnessToolStripMenuItem.Text = "Calmness";
            this.calmnessToolStripMenuItem.Click += new System.EventHandler(this.calmnessToolStripMenuItem_Click);
            // 
            // deepCyanToolStripMenuItem
            // 
            this.deepCyanToolStripMenuItem.CheckOnClick = true;
            this.deepCyanToolStripMenuItem.MergeIndex = 1;
            this.deepCyanToolStripMenuItem.Name = "deepCyanToolStripMenuItem";
            this.deepCyanToolStripMenuItem.Size = new System.Drawing.Size(137, 22);
            this.deepCyanToolStripMenuItem.Text = "DeepCyan";
            this.deepCyanToolStripMenuItem.Click += new System.EventHandler(this.deepCyanToolStripMenuItem_Click);
            // 
            // diamondBlueToolStripMenuItem
            // 
            this.diamondBlueToolStripMenuItem.CheckOnClick = true;
            this.diamondBlueToolStripMenuItem.MergeIndex = 1;
            this.diamondBlueToolStripMenuItem.Name = "diamondBlueToolStripMenuItem";
            this.diamondBlueToolStripMenuItem.Size = new System.Drawing.Size(137, 22);
            this.diamondBlueToolStripMenuItem.Text = "DiamondBlue";
            this.diamondBlueToolStripMenuItem.Click += new System.EventHandler(this.diamondBlueToolStripMenuItem_Click);
            // 
            // eighteenToolStripMenuItem
            // 
            this.eighteenToolStripMenuItem.CheckOnClick = true;
            this.eighteenToolStripMenuItem.MergeIndex = 1;
            this.eighteenToolStripMenuItem.Name = "eighteenToolStripMenuItem";
            this.eighteenToolStripMenuItem.Size = new System.Drawing.Size(137, 22);
            this.eighteenToolStripMenuItem.Text = "Eighteen";
            this.eighteenToolStripMenuItem.Click += new System.EventHandler(this.eighteenToolStripMenuItem_Click);
            // 
            // emeraldToolStripMenuItem
            // 
            this.emeraldToolStripMenuItem.CheckOnClick = true;
            this.emeraldToolStripMenuItem.MergeIndex = 1;
            this.emeraldToolStripMenuItem.Name = "emeraldToolStripMenuItem";
            this.emeraldToolStripMenuItem.Size = new System.Drawing.Size(137, 22);
            this.emeraldToolStripMenuItem.Text = "Emerald";
            this.emeraldToolStripMenuItem.Click += new System.EventHandler(this.emeraldToolStripMenuItem_Click);
            // 
            // glassBrownToolStripMenuItem
            // 
            this.glassBrownToolStripMenuItem.CheckOnClick = true;
            this.glassBrownToolStripMenuItem.MergeIndex = 1;
            this.glassBrownToolStripMenuItem.Name = "glassBrownToolStripMenuItem";
            this.glassBrownToolStripMenuItem.Size = new System.Drawing.Size(137, 22);
            this.glassBrownToolStripMenuItem.Text = "GlassBrown";
            this.glassBrownToolStripMenuItem.Click += new System.EventHandler(this.glassBrownToolStripMenuItem_Click);
            // 
            // longhornToolStripMenuItem
            // 
            this.longhornToolStripMenuItem.CheckOnClick = true;
            this.longhornToolStripMenuItem.MergeIndex = 1;
            this.longhornToolStripMenuItem.Name = "longhornToolStripMenuItem";
            this.longhornToolStripMenuItem.Size = new System.Drawing.Size(137, 22);
            this.longhornToolStripMenuItem.Text = "Longhorn";
            this.longhornToolStripMenuItem.Click += new System.EventHandler(this.longhornToolStripMenuItem_Click);
            // 
            // macOSToolStripMenuItem
            // 
            this.macOSToolStripMenuItem.CheckOnClick = true;
            this.macOSToolStripMenuItem.MergeIndex = 1;
            this.macOSToolStripMenuItem.Name = "macOSToolStripMenuItem";
            this.macOSToolStripMenuItem.Size = new System.Drawing.Size(137, 22);
            this.macOSToolStripMenuItem.Text = "MacOS";
            this.macOSToolStripMenuItem.Click += new System.EventHandler(this.macOSToolStripMenuItem_Click);
            // 
            // midsummerToolStripMenuItem
            // 
            this.midsummerToolStripMenuItem.CheckOnClick = true;
            this.midsummerToolStripMenuItem.MergeIndex = 1;
            this.midsummerToolStripMenuItem.Name = "midsummerToolStripMenuItem";
            this.midsummerToolStripMenuItem.Size = new System.Drawing.Size(137, 22);
            this.midsummerToolStripMenuItem.Text = "Midsummer";
            this.midsummerToolStripMenuItem.Click += new System.EventHandler(this.midsummerToolStripMenuItem_Click);
            // 
            // mP10ToolStripMenuItem
            // 
            this.mP10ToolStripMenuItem.CheckOnClick = true;
            this.mP10ToolStripMenuItem.MergeIndex = 1;
            this.mP10ToolStripMenuItem.Name = "mP10ToolStripMenuItem";
            this.mP10ToolStripMenuItem.Size = new System.Drawing.Size(137, 22);
            this.mP10ToolStripMenuItem.Text = "MP10";
            this.mP10ToolStripMenuItem.Click += new System.EventHandler(this.mP10ToolStripMenuItem_Click);
            // 
            // mSNToolStripMenuItem
            // 
            this.mSNToolStripMenuItem.CheckOnClick = true;
            this.mSNToolStripMenuItem.MergeIndex = 1;
            this.mSNToolStripMenuItem.Name = "mSNToolStripMenuItem";
            this.mSNToolStripMenuItem.Size = new System.Drawing.Size(137, 22);
            this.mSNToolStripMenuItem.Text = "MSN";
            this.mSNToolStripMenuItem.Click += new System.EventHandler(this.mSNToolStripMenuItem_Click);
            // 
            // oneBlueToolStripMenuItem
            // 
            this.oneBlueToolStripMenuItem.CheckOnClick = true;
            this.oneBlueToolStripMenuItem.MergeIndex = 1;
            this.oneBlueToolStripMenuItem.Name = "oneBlueToolStripMenuItem";
            this.oneBlueToolStripMenuItem.Size = new System.Drawing.Size(137, 22);
            this.oneBlueToolStripMenuItem.Text = "OneBlue";
            this.oneBlueToolStripMenuItem.Click += new System.EventHandler(this.oneBlueToolStripMenuItem_Click);
            // 
            // pageToolStripMenuItem
            // 
            this.pageToolStripMenuItem.CheckOnClick = true;
            this.pageToolStripMenuItem.MergeIndex = 1;
            this.pageToolStripMenuItem.Name = "pageToolStripMenuItem";
            this.pageToolStripMenuItem.Size = new System.Drawing.Size(137, 22);
            this.pageToolStripMenuItem.Text = "Page";
            this.pageToolStripMenuItem.Click += new System.EventHandler(this.pageToolStripMenuItem_Click);
            // 
            // realOneToolStripMenuItem
            // 
            this.realOneToolStripMenuItem.CheckOnClick = true;
            this.realOneToolStripMenuItem.MergeIndex = 1;
            this.realOneToolStripMenuItem.Name = "realOneToolStripMenuItem";
            this.realOneToolStripMenuItem.Size = new System.Drawing.Size(137, 22);
            this.realOneToolStripMenuItem.Text = "RealOne";
            this.realOneToolStripMenuItem.Click += new System.EventHandler(this.realOneToolStripMenuItem_Click);
            // 
            // silverToolStripMenuItem
            // 
            this.silverToolStripMenuItem.CheckOnClick = true;
            this.silverToolStripMenuItem.MergeIndex = 1;
            this.silverToolStripMenuItem.Name = "silverToolStripMenuItem";
            this.silverToolStripMenuItem.Size = new System.Drawing.Size(137, 22);
            this.silverToolStripMenuItem.Text = "Silver";
            this.silverToolStripMenuItem.Click += new System.EventHandler(this.silverToolStripMenuItem_Click);
            // 
            // sportsBlackToolStripMenuItem
            // 
            this.sportsBlackToolStripMenuItem.CheckOnClick = true;
            this.sportsBlackToolStripMenuItem.MergeIndex = 1;
            this.sportsBlackToolStripMenuItem.Name = "sportsBlackToolStripMenuItem";
            this.sportsBlackToolStripMenuItem.Size = new System.Drawing.Size(137, 22);
            this.sportsBlackToolStripMenuItem.Text = "SportsBlack";
            this.sportsBlackToolStripMenuItem.Click += new System.EventHandler(this.sportsBlackToolStripMenuItem_Click);
            // 
            // steelBlackToolStripMenuItem
            // 
            this.steelBlackToolStripMenuItem.CheckOnClick = true;
            this.steelBlackToolStripMenuItem.MergeIndex = 1;
            this.steelBlackToolStripMenuItem.Name = "steelBlackToolStripMenuItem";
            this.steelBlackToolStripMenuItem.Size = new System.Drawing.Size(137, 22);
            this.steelBlackToolStripMenuItem.Text = "SteelBlack";
            this.steelBlackToolStripMenuItem.Click += new System.EventHandler(this.steelBlackToolStripMenuItem_Click);
            // 
            // vista1ToolStripMenuItem
            // 
            this.vista1ToolStripMenuItem.CheckOnClick = true;
            this.vista1ToolStripMenuItem.MergeIndex = 1;
            this.vista1ToolStripMenuItem.Name = "vista1ToolStripMenuItem";
            this.vista1ToolStripMenuItem.Size = new System.Drawing.Size(137, 22);
            this.vista1ToolStripMenuItem.Text = "vista1";
            this.vista1ToolStripMenuItem.Click += new System.EventHandler(this.vista1ToolStripMenuItem_Click);
            // 
            // vista2ToolStripMenuItem
            // 
            this.vista2ToolStripMenuItem.CheckOnClick = true;
            this.vista2ToolStripMenuItem.MergeIndex = 1;
            this.vista2ToolStripMenuItem.Name = "vista2ToolStripMenuItem";
            this.vista2ToolStripMenuItem.Size = new System.Drawing.Size(137, 22);
            this.vista2ToolStripMenuItem.Text = "Vista2";
            this.vista2ToolStripMenuItem.Click += new System.EventHandler(this.vista2ToolStripMenuItem_Click);
            // 
            // warmToolStripMenuItem
            // 
            this.warmToolStripMenuItem.CheckOnClick = true;
            this.warmToolStripMenuItem.MergeIndex = 1;
            this.warmToolStripMenuItem.Name = "warmToolStripMenuItem";
            this.warmToolStripMenuItem.Size = new System.Drawing.Size(137, 22);
            this.warmToolStripMenuItem.Text = "Warm";
            this.warmToolStripMenuItem.Click += new System.EventHandler(this.warmToolStripMenuItem_Click);
            // 
            // waveToolStripMenuItem
            // 
            this.waveToolStripMenuItem.CheckOnClick = true;
            this.waveToolStripMenuItem.MergeIndex = 1;
            this.waveToolStripMenuItem.Name = "waveToolStripMenuItem";
            this.waveToolStripMenuItem.Size = new System.Drawing.Size(137, 22);
            this.waveToolStripMenuItem.Text = "Wave";
            this.waveToolStripMenuItem.Click += new System.EventHandler(this.waveToolStripMenuItem_Click);
            // 
            // xPSilverToolStripMenuItem
            // 
            this.xPSilverToolStripMenuItem.CheckOnClick = true;
            this.xPSilverToolStripMenuItem.MergeIndex = 1;
            this.xPSilverToolStripMenuItem.Name = "xPSilverToolStripMenuItem";
            this.xPSilverToolStripMenuItem.Size = new System.Drawing.Size(137, 22);
            this.xPSilverToolStripMenuItem.Text = "XPSilver";
            this.xPSilverToolStripMenuItem.Click += new System.EventHandler(this.xPSilverToolStripMenuItem_Click);
            // 
            // hideWndToolStripMenuItem
            // 
            this.hideWndToolStripMenuItem.Name = "hideWndToolStripMenuItem";
            this.hideWndToolStripMenuItem.Size = new System.Drawing.Size(115, 22);
            this.hideWndToolStripMenuItem.Text = "隐藏(&H)";
            this.hideWndToolStripMenuItem.Click += new System.EventHandler(this.toolStripMenuItemHideWnd_Click);
            // 
            // aboutMenuItem
            // 
            this.aboutMenuItem.Name = "aboutMenuItem";
            this.aboutMenuItem.Size = new System.Drawing.Size(115, 22);
            this.aboutMenuItem.Text = "关于(&A)";
            this.aboutMenuItem.Click += new System.EventHandler(this.aboutMenuItem_Click);
            // 
            // toolStripMenuItemSplit1
            // 
            this.toolStripMenuItemSplit1.Name = "toolStripMenuItemSplit1";
            this.toolStripMenuItemSplit1.Size = new System.Drawing.Size(112, 6);
            // 
            // exitMenuItem
            // 
            this.exitMenuItem.Name = "exitMenuItem";
            this.exitMenuItem.Size = new System.Drawing.Size(115, 22);
            this.exitMenuItem.Text = "退出(&X)";
            this.exitMenuItem.Click += new System.EventHandler(this.exitMenuItem_Click);
            // 
            // timerForNotice
            // 
            this.timerForNotice.Interval = 700;
            this.timerForNotice.Tick += new System.EventHandler(this.timerForNotice_Tick);
            // 
            // notifyIcon
            // 
            this.notifyIcon.ContextMenuStrip = this.contextMenuStripNotifyIcon;
            this.notifyIcon.Icon = ((System.Drawing.Icon)(resources.GetObject("notifyIcon.Icon")));
            this.notifyIcon.Text = "Easy Messenger";
            this.notifyIcon.Visible = true;
            this.notifyIcon.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.notifyIcon_MouseDoubleClick);
            // 
            // contextMenuStripNotifyIcon
            // 
            this.contextMenuStripNotifyIcon.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripMenuItemConfiguration,
            this.toolStripMenuItemShowWnd,
            this.toolStripMenuItemHideWnd,
            this.toolStripMenuItemAbout,
            this.toolStripMenuItem1,
            this.toolStripMenuItemExit});
            this.contextMenuStripNotifyIcon.Name = "contextMenuStrip";
            this.contextMenuStripNotifyIcon.Size = new System.Drawing.Size(116, 120);
            this.contextMenuStripNotifyIcon.Opening += new System.ComponentModel.CancelEventHandler(this.contextMenuStripNotifyIcon_Opening);
            // 
            // toolStripMenuItemConfiguration
            // 
            this.toolStripMenuItemConfiguration.Name = "toolStripMenuItemConfiguration";
            this.toolStripMenuItemConfiguration.Size = new System.Drawing.Size(115, 22);
            this.toolStripMenuItemConfiguration.Text = "设置(&S)...";
            this.toolStripMenuItemConfiguration.Click += new System.EventHandler(this.configurationMenuItem_Click);
            // 
            // toolStripMenuItemShowWnd
            // 
            this.toolStripMenuItemShowWnd.Name = "toolStripMenuItemShowWnd";
            this.toolStripMenuItemShowWnd.Size = new System.Drawing.Size(115, 22);
            this.toolStripMenuItemShowWnd.Text = "显示(&V)";
            this.toolStripMenuItemShowWnd.Click += new System.EventHandler(this.toolStripMenuItemShowWnd_Click);
            // 
            // toolStripMenuItemHideWnd
            // 
            this.toolStripMenuItemHideWnd.Name = "toolStripMenuItemHideWnd";
            this.toolStripMenuItemHideWnd.Size = new System.Drawing.Size(115, 22);
            this.toolStripMenuItemHideWnd.Text = "隐藏(&H)";
            this.toolStripMenuItemHideWnd.Click += new System.EventHandler(this.toolStripMenuItemHideWnd_Click);
            // 
            // toolStripMenuItemAbout
            // 
            this.toolStripMenuItemAbout.Name = "toolStripMenuItemAbout";
            this.toolStripMenuItemAbout.Size = new System.Drawing.Size(115, 22);
            this.toolStripMenuItemAbout.Text = "关于(&A)";
            this.toolStripMenuItemAbout.Click += new System.EventHandler(this.aboutMenuItem_Click);
            // 
            // toolStripMenuItem1
            // 
            this.toolStripMenuItem1.Name = "toolStripMenuItem1";
            this.toolStripMenuItem1.Size = new System.Drawing.Size(112, 6);
            // 
            // toolStripMenuItemExit
            // 
            this.toolStripMenuItemExit.Name = "toolStripMenuItemExit";
            this.toolStripMenuItemExit.Size = new System.Drawing.Size(115, 22);
            this.toolStripMenuItemExit.Text = "退出(&X)";
            this.toolStripMenuItemExit.Click += new System.EventHandler(this.exitMenuItem_Click);
            // 
            // skinEngine1
            // 
            this.skinEngine1.Enable3rdControl = true;
            this.skinEngine1.SerialNumber = "";
            this.skinEngine1.SkinFile = "";
            // 
            // tabPage3
            // 
            this.tabPage3.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.tabPage3.Controls.Add(this.urlToolStrip);
            this.tabPage3.Controls.Add(this.urlListView);
            this.tabPage3.ImageIndex = 2;
            this.tabPage3.Location = new System.Drawing.Point(4, 42);
            this.tabPage3.Name = "tabPage3";
            this.tabPage3.Padding = new System.Windows.Forms.Padding(3);
            this.tabPage3.Size = new System.Drawing.Size(234, 496);
            this.tabPage3.TabIndex = 2;
            this.tabPage3.Text = "收藏";
            this.tabPage3.UseVisualStyleBackColor = true;
            // 
            // urlToolStrip
            // 
            this.urlToolStrip.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.urlToolStrip.Location = new System.Drawing.Point(3, 468);
            this.urlToolStrip.Name = "urlToolStrip";
            this.urlToolStrip.Size = new System.Drawing.Size(228, 25);
            this.urlToolStrip.TabIndex = 1;
            this.urlToolStrip.Text = "toolStrip1";
            this.urlToolStrip.Visible = false;
            // 
            // urlListView
            // 
            this.urlListView.Activation = System.Windows.Forms.ItemActivation.OneClick;
            this.urlListView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeader3});
            this.urlListView.ContextMenuStrip = this.contextMenuStripUrlListView;
            this.urlListView.Dock = System.Windows.Forms.DockStyle.Fill;
            this.urlListView.Font = new System.Drawing.Font("SimSun", 9.75F);
            this.urlListView.FullRowSelect = true;
            listViewGroup18.Header = "我的收藏";
            listViewGroup18.Name = "listViewGroup1";
            this.urlListView.Groups.AddRange(new System.Windows.Forms.ListViewGroup[] {
            listViewGroup18});
            this.urlListView.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.None;
            this.urlListView.HotTracking = true;
            this.urlListView.HoverSelection = true;
            this.urlListView.Location = new System.Drawing.Point(3, 3);
            this.urlListView.MultiSelect = false;
            this.urlListView.Name = "urlListView";
            this.urlListView.Size = new System.Drawing.Size(228, 490);
            this.urlListView.SmallImageList = this.controlImageList;
            this.urlListView.Sorting = System.Windows.Forms.SortOrder.Ascending;
            this.urlListView.TabIndex = 0;
            this.urlListView.UseCompatibleStateImageBehavior = false;
            this.urlListView.View = System.Windows.Forms.View.Details;
            this.urlListView.DoubleClick += new System.EventHandler(this.urlListView_DoubleClick);
            // 
            // columnHeader3
            // 
            this.columnHeader3.Text = "超链接";
            this.columnHeader3.Width = 200;
            // 
            // tabPage5
            // 
            this.tabPage5.Controls.Add(this.stockPanel1);
            this.tabPage5.ImageIndex = 7;
            this.tabPage5.Location = new System.Drawing.Point(4, 42);
            this.tabPage5.Name = "tabPage5";
            this.tabPage5.Padding = new System.Windows.Forms.Padding(3);
            this.tabPage5.Size = new System.Drawing.Size(234, 496);
            this.tabPage5.TabIndex = 4;
            this.tabPage5.Text = "股票";
            this.tabPage5.UseVisualStyleBackColor = true;
            // 
            // stockPanel1
            // 
            this.stockPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.stockPanel1.Location = new System.Drawing.Point(3, 3);
            this.stockPanel1.Name = "stockPanel1";
            this.stockPanel1.Size = new System.Drawing.Size(228, 490);
            this.stockPanel1.TabIndex = 0;
            // 
            // tabPage7
            // 
            this.tabPage7.Controls.Add(this.taobaoWebBrowser);
            this.tabPage7.ImageIndex = 8;
            this.tabPage7.Location = new System.Drawing.Point(4, 42);
            this.tabPage7.Name = "tabPage7";
            this.tabPage7.Padding = new System.Windows.Forms.Padding(3);
            this.tabPage7.Size = new System.Drawing.Size(234, 496);
            this.tabPage7.TabIndex = 6;
            this.tabPage7.Text = "淘宝";
            this.tabPage7.UseVisualStyleBackColor = true;
            // 
            // taobaoWebBrowser
            // 
            this.taobaoWebBrowser.AllowWebBrowserDrop = false;
            this.taobaoWebBrowser.Dock = System.Windows.Forms.DockStyle.Fill;
            this.taobaoWebBrowser.Location = new System.Drawing.Point(3, 3);
            this.taobaoWebBrowser.MinimumSize = new System.Drawing.Size(20, 20);
            this.taobaoWebBrowser.Name = "taobaoWebBrowser";
            this.taobaoWebBrowser.ScriptErrorsSuppressed = true;
            this.taobaoWebBrowser.Size = new System.Drawing.Size(228, 490);
            this.taobaoWebBrowser.TabIndex = 1;
            this.taobaoWebBrowser.Url = new System.Uri("", System.UriKind.Relative);
            this.taobaoWebBrowser.WebBrowserShortcutsEnabled = false;
            this.taobaoWebBrowser.VisibleChanged += new System.EventHandler(this.taobaoWebBrowser_VisibleChanged);
            // 
            // tabPage2
            // 
            this.tabPage2.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Zoom;
            this.tabPage2.Controls.Add(this.groupListView);
            this.tabPage2.Controls.Add(this.groupToolStrip);
            this.tabPage2.ImageIndex = 1;
            this.tabPage2.Location = new System.Drawing.Point(4, 42);
            this.tabPage2.Name = "tabPage2";
            this.tabPage2.Padding = new System.Windows.Forms.Padding(3);
            this.tabPage2.Size = new System.Drawing.Size(234, 496);
            this.tabPage2.TabIndex = 1;
            this.tabPage2.Text = "群";
            this.tabPage2.UseVisualStyleBackColor = true;
            // 
            // groupListView
            // 
            this.groupListView.Activation = System.Windows.Forms.ItemActivation.OneClick;
            this.groupListView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeader2});
            this.groupListView.ContextMenuStrip = this.contextMenuGroupListView;
            this.groupListView.Dock = System.Windows.Forms.DockStyle.Fill;
            this.groupListView.Font = new System.Drawing.Font("SimSun", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.groupListView.FullRowSelect = true;
            listViewGroup19.Header = "局域网群";
            listViewGroup19.Name = "listViewGroup1";
            listViewGroup20.Header = "讨论组";
            listViewGroup20.Name = "listViewGroup2";
            this.groupListView.Groups.AddRange(new System.Windows.Forms.ListViewGroup[] {
            listViewGroup19,
            listViewGroup20});
            this.groupListView.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.None;
            this.groupListView.HotTracking = true;
            this.groupListView.HoverSelection = true;
            this.groupListView.Location = new System.Drawing.Point(3, 3);
            this.groupListView.MultiSelect = false;
            this.groupListView.Name = "groupListView";
            this.groupListView.Size = new System.Drawing.Size(228, 490);
            this.groupListView.SmallImageList = this.groupImageList;
            this.groupListView.TabIndex = 0;
            this.groupListView.UseCompatibleStateImageBehavior = false;
            this.groupListView.View = System.Windows.Forms.View.Details;
            this.groupListView.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.groupListView_MouseDoubleClick);
            // 
            // columnHeader2
            // 
            this.columnHeader2.Text = "群组名";
            this.columnHeader2.Width = 200;
            // 
            // groupToolStrip
            // 
            this.groupToolStrip.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.groupToolStrip.Location = new System.Drawing.Point(3, 468);
            this.groupToolStrip.Name = "groupToolStrip";
            this.groupToolStrip.Size = new System.Drawing.Size(228, 25);
            this.groupToolStrip.TabIndex = 1;
            this.groupToolStrip.Text = "toolStrip1";
            this.groupToolStrip.Visible = false;
            // 
            // tabPage1
            // 
            this.tabPage1.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.tabPage1.Controls.Add(this.userListView);
            this.tabPage1.ImageIndex = 0;
            this.tabPage1.Location = new System.Drawing.Point(4, 42);
            this.tabPage1.Name = "tabPage1";
            this.tabPage1.Padding = new System.Windows.Forms.Padding(3);
            this.tabPage1.Size = new System.Drawing.Size(234, 496);
            this.tabPage1.TabIndex = 0;
            this.tabPage1.Text = "用户";
            this.tabPage1.UseVisualStyleBackColor = true;
            // 
            // userListView
            // 
            this.userListView.Activation = System.Windows.Forms.ItemActivation.OneClick;
            this.userListView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeader1});
            this.userListView.ContextMenuStrip = this.contextMenuStripUserListView;
            this.userListView.Dock = System.Windows.Forms.DockStyle.Fill;
            this.userListView.Font = new System.Drawing.Font("SimSun", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.userListView.FullRowSelect = true;
            listViewGroup21.Header = "在线用户";
            listViewGroup21.Name = "listViewGroup1";
            this.userListView.Groups.AddRange(new System.Windows.Forms.ListViewGroup[] {
            listViewGroup21});
            this.userListView.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.None;
            this.userListView.HotTracking = true;
            this.userListView.HoverSelection = true;
            this.userListView.LargeImageList = this.userFaceList;
            this.userListView.Location = new System.Drawing.Point(3, 3);
            this.userListView.Margin = new System.Windows.Forms.Padding(0);
            this.userListView.MultiSelect = false;
            this.userListView.Name = "userListView";
            this.userListView.Size = new System.Drawing.Size(228, 490);
            this.userListView.TabIndex = 0;
            this.userListView.TileSize = new System.Drawing.Size(190, 28);
            this.userListView.UseCompatibleStateImageBehavior = false;
            this.userListView.View = System.Windows.Forms.View.Tile;
            this.userListView.SelectedIndexChanged += new System.EventHandler(this.userListView_SelectedIndexChanged);
            this.userListView.DoubleClick += new System.EventHandler(this.userListView_DoubleClick);
            // 
            // columnHeader1
            // 
            this.columnHeader1.Text = "用户名";
            this.columnHeader1.Width = 200;
            // 
            // tabControl
            // 
            this.tabControl.Controls.Add(this.tabPage1);
            this.tabControl.Controls.Add(this.tabPage2);
            this.tabControl.Controls.Add(this.tabPage7);
            this.tabControl.Controls.Add(this.tabPage5);
            this.tabControl.Controls.Add(this.tabPage3);
            this.tabControl.Controls.Add(this.tabPage4);
            this.tabControl.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tabControl.ImageList = this.controlImageList;
            this.tabControl.Location = new System.Drawing.Point(0, 24);
            this.tabControl.Multiline = true;
            this.tabControl.Name = "tabControl";
            this.tabControl.SelectedIndex = 0;
            this.tabControl.Size = new System.Drawing.Size(242, 542);
            this.tabControl.TabIndex = 2;
            // 
            // tabPage4
            // 
            this.tabPage4.Controls.Add(this.toolsListView);
            this.tabPage4.ImageIndex = 9;
            this.tabPage4.Location = new System.Drawing.Point(4, 42);
            this.tabPage4.Name = "tabPage4";
            this.tabPage4.Padding = new System.Windows.Forms.Padding(3);
            this.tabPage4.Size = new System.Drawing.Size(234, 496);
            this.tabPage4.TabIndex = 7;
            this.tabPage4.Text = "工具箱";
            this.tabPage4.UseVisualStyleBackColor = true;
            // 
            // toolsListView
            // 
            this.toolsListView.Dock = System.Windows.Forms.DockStyle.Fill;
            this.toolsListView.FullRowSelect = true;
            listViewGroup22.Header = "系统工具";
            listViewGroup22.Name = "listViewGroup1";
            listViewGroup22.Tag = "";
            this.toolsListView.Groups.AddRange(new System.Windows.Forms.ListViewGroup[] {
            listViewGroup22});
            this.toolsListView.HoverSelection = true;
            listViewItem30.Group = listViewGroup22;
            listViewItem30.Tag = "AutoShutdown.exe";
            listViewItem30.ToolTipText = "定时关机, 定时重启计算机.";
            this.toolsListView.Items.AddRange(new System.Windows.Forms.ListViewItem[] {
            listViewItem30});
            this.toolsListView.LargeImageList = this.toolsImageList;
            this.toolsListView.Location = new System.Drawing.Point(3, 3);
            this.toolsListView.Name = "toolsListView";
            this.toolsListView.ShowItemToolTips = true;
            this.toolsListView.Size = new System.Drawing.Size(228, 490);
            this.toolsListView.TabIndex = 0;
            this.toolsListView.TileSize = new System.Drawing.Size(190, 32);
            this.toolsListView.UseCompatibleStateImageBehavior = false;
            this.toolsListView.View = System.Windows.Forms.View.Tile;
            this.toolsListView.DoubleClick += new System.EventHandler(this.toolsListView_DoubleClick);
            // 
            // toolsImageList
            // 
            this.toolsImageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("toolsImageList.ImageStream")));
            this.toolsImageList.TransparentColor = System.Drawing.Color.Transparent;
            this.toolsImageList.Images.SetKeyName(0, "PowerDes.ico");
            // 
            // MainForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.ClientSize = new System.Drawing.Size(242, 566);
            this.Controls.Add(this.tabControl);
            this.Controls.Add(this.menuStrip);
            this.Controls.Add(this.statusStrip);
            this.Font = new System.Drawing.Font("SimSun", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MainMenuStrip = this.menuStrip;
            this.MaximizeBox = false;
            this.Name = "MainForm";
            this.ShowInTaskbar = false;
            this.Text = "EasyMessenger";
            this.TopMost = true;
            this.WindowState = System.Windows.Forms.FormWindowState.Minimized;
            this.Load += new System.EventHandler(this.MainForm_Load);
            this.SizeChanged += new System.EventHandler(this.MainForm_SizeChanged);
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.MainForm_FormClosing);
            this.statusStrip.ResumeLayout(false);
            this.statusStrip.PerformLayout();
            this.contextMenuStripUserListView.ResumeLayout(false);
            this.contextMenuGroupListView.ResumeLayout(false);
            this.contextMenuStripUrlListView.ResumeLayout(false);
            this.menuStrip.ResumeLayout(false);
            this.menuStrip.PerformLayout();
            this.contextMenuStripNotifyIcon.ResumeLayout(false);
            this.tabPage3.ResumeLayout(false);
            this.tabPage3.PerformLayout();
            this.tabPage5.ResumeLayout(false);
            this.tabPage7.ResumeLayout(false);
            this.tabPage2.ResumeLayout(false);
            this.tabPage2.PerformLayout();
            this.tabPage1.ResumeLayout(false);
            this.tabControl.ResumeLayout(false);
            this.tabPage4.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

		}
		#endregion
		#endregion

		#region 初始化
		/// <summary>
		/// 窗口加载
		/// </summary>
		private void MainForm_Load(object sender, System.EventArgs e)
		{
			// Init must run first. It creates the chat and message lists and the tray icons that
			// MainControl events and the timer use.
			Init();

			InitMainControl();

			// Both lists are filled from DataManager before any settings window can change them.
			InitGroupList();

			InitUrlList();

			// On the first run the settings window opens on tab 0 and the splash process is not
			// started.
			if (DataManager.IsFirstRun)//如果是首次运行
			{
				this.configurationMenuItem.PerformClick();
			}
			else
			{
				/*启动启动画面*/
				string strCurPath=Application.StartupPath;  //取运行时路径获取当前路径
				// Launches a separate splash executable from the startup folder. The process is
				// not waited for.
				Process.Start(Path.Combine(strCurPath, "Splasher.exe"));//启动进程
			}
            //检查版本
            this.HaveNewVersion();
			/*取得广告关键词*/
			this.GetADKeywords();
		}

		/// <summary>
		/// Downloads two text lists of name=value lines, split on CRLF, into m_ADKeywords and
		/// m_LinkADList. Both tables are created before any download, so chat forms get empty
		/// tables rather than null when the network fails.
		/// </summary>
		private void GetADKeywords()
		{
			m_ADKeywords=new Hashtable();
			m_LinkADList=new Hashtable();
			// Any download or parse failure is swallowed here. The tables keep whatever pairs were
			// added before the failure.
			try
			{
				string content=WebAccess.GetWebContent("http://www.chat-portal.example/taobao/keywords.txt");
				string[] strPairs=Regex.Split(content,"\r\n");
				foreach(string strPair in strPairs)
				{
					// Only the first '=' splits a line. For example "shoes = x=1" has '=' at index
					// 6 and gives key "shoes" and value "x=1" after trimming. A line with no '=',
					// or one starting with '=' (index 0 or less), is skipped.
					int index=strPair.IndexOf('=');
					if(index>0)
					{
						string keyword=strPair.Substring(0,index).Trim();
						string taobaoLink=strPair.Substring(index+1).Trim();
						// Hashtable.Add throws on a repeated key. The catch then ends loading, so
						// later lines and the whole second list are not read.
						m_ADKeywords.Add(keyword,taobaoLink);
					}
				}
				// The second list has the same format and fills the second table.
				content=WebAccess.GetWebContent("http://www.chat-portal.example/taobao/LinkAD.txt");
				string[] strPairs2=Regex.Split(content,"\r\n");
				foreach(string strPair in strPairs2)
				{
					int index=strPair.IndexOf('=');
					if(index>0)
					{
						string adText=strPair.Substring(0,index).Trim();
						string adLink=strPair.Substring(index+1).Trim();
						m_LinkADList.Add(adText,adLink);
					}
				}
			}
			catch
			{

			}
		}

		/// <summary>
		/// Fetches a version text and compares it with the version string built into this code. Any
		/// difference shows a notice and opens the download site in the default browser, returning
		/// true. A failed fetch counts as no update. Load ignores the return value.
		/// </summary>
		private bool HaveNewVersion()
		{
			try
			{
				string strRS=WebAccess.GetWebContent("http://www.chat-portal.example/Version/Version2010.txt");
				// CompareTo is used only as an inequality test. Any trimmed text other than this
				// exact string, newer or not, triggers the prompt.
				if (strRS.Trim().CompareTo("Easy Messenger 2010新年版") != 0)
				{
					MessageBox.Show(this, "Easy Messenger有更新了，点击确定后将自动打开下载页面。", "Easy Messenger");
					Process.Start("http://www.chat-portal.example");
					return true;
				}
			}
			catch
			{

			}
			return false;
		}

		

		private void taobaoWebBrowser_VisibleChanged(object sender, EventArgs e)
		{
			// Once the shop page has loaded, later visibility changes do not reload it. The page
			// is fetched first only to test that it can be reached. If that throws, ERR.htm from
			// the startup folder is shown instead. Its URL does not end in taobao.html, so the
			// next visibility change tries again. A browser with no engine keeps a null Url, read as "".
			if(!Convert.ToString(this.taobaoWebBrowser.Url).EndsWith("taobao.html",StringComparison.CurrentCultureIgnoreCase))
			{
				try
				{
					WebAccess.GetWebContent("http://www.chat-portal.example/taobao/taobao.html");
					this.taobaoWebBrowser.Navigate("http://www.chat-portal.example/taobao/taobao.html");
				}
				catch
				{
					string strURL=Path.Combine(Application.StartupPath,"ERR.htm");
					string strNavURL="file:///"+strURL.Replace("\\","/");
					this.taobaoWebBrowser.Navigate(strNavURL);
				}
			}
		}


		/// <summary>
		/// 初始化数据
		/// </summary>
		private void Init()
		{
			// Places the window near the bottom-right of the primary work area. On a 1040 px tall,
			// 1920 px wide area, Top is 440 and Left is 1670, which fits the 242 px client width.
			this.Top=Screen.PrimaryScreen.WorkingArea.Height-600;
			this.Left=Screen.PrimaryScreen.WorkingArea.Width-250;
			// The form starts hidden and minimized and is reached from the tray icon.
			this.Visible=false;

			// Copies every face into two new 32-bit lists of 18 px and 24 px, so one FaceIndex
			// works in both the Details (small) and Tile (large) views. userFaceList stays the
			// master list, and ChatForm and the settings form receive that master list.
			ImageList faceSmallList=new ImageList();
			faceSmallList.ColorDepth=ColorDepth.Depth32Bit;
			faceSmallList.ImageSize=new Size(18,18);
			for(int i=0;i<this.userFaceList.Images.Count;i++)
			{
				faceSmallList.Images.Add(this.userFaceList.Images[i]);
			}
			userListView.SmallImageList=faceSmallList;

			ImageList faceLargeList=new ImageList();
			faceLargeList.ColorDepth=ColorDepth.Depth32Bit;
			faceLargeList.ImageSize=new Size(24,24);
			for(int i=0;i<this.userFaceList.Images.Count;i++)
			{
				faceLargeList.Images.Add(this.userFaceList.Images[i]);
			}
			userListView.LargeImageList=faceLargeList;

			// The icon folder is located next to the assembly file. Cutting at the last directory
			// separator drops the file name.
			System.Reflection.Assembly asm = System.Reflection.Assembly.GetAssembly(this.GetType()); //取得assembly
			string sSourcePath = asm.Location.Substring(0, asm.Location.LastIndexOf(Path.DirectorySeparatorChar));      

			m_ChatFormList=new ArrayList();
			m_MessageList=new ArrayList();           

			// The window icon and the first tray frame load the same file, but as separate
			// instances. Only m_EMIcon0 counts as frame 0 in ChangeIconFace.
			this.Icon=new Icon(Path.Combine(Path.Combine(sSourcePath,@"EMIcon") ,@"EMIcon0.ico"));

			m_EMIcon0=new Icon(Path.Combine(Path.Combine(sSourcePath,@"EMIcon") ,@"EMIcon0.ico"));
			m_EMIcon1=new Icon(Path.Combine(Path.Combine(sSourcePath,@"EMIcon") ,@"EMIcon1.ico"));

			notifyIcon.Icon=m_EMIcon0;

			// A stored true selects Tile with the 24 px list; false selects Details with the 18 px
			// list.
			if(DataManager.GetUserFaceStyle())
			{
				userListView.View=View.Tile;
			}
			else
			{
				userListView.View=View.Details;
			}

			// Clicking the stored skin item runs its handler, which loads the skin file and writes
			// the same index back. An index outside the skin menu's item count throws here.
			this.skinMenuItem.DropDownItems[DataManager.GetSkinIndex()].PerformClick();

			// The timer runs on the UI thread, so its ticks never overlap the UI handlers below.
			timerForNotice.Enabled=true;
			timerForNotice.Start();
		}

		private void InitMainControl()
		{
			// Read before Start, so the stored own profile is what MainControl announces.
			User myInfo=DataManager.GetUserInfo();

			m_MainControl=new MainControl();
			// Every handler is attached before Start, so events raised while MainControl starts up
			// still reach this form.
			m_MainControl.OnUserLogin+=new UserHandler(OnUserLogin);
			m_MainControl.OnUserLogoff+=new UserHandler(OnUserLogoff);
			m_MainControl.OnUserInfoUpdated+=new UserHandler(OnUserInfoUpdated);
			m_MainControl.OnMessageRecieved+=new MessageHandler(OnMessageRecieved);
			m_MainControl.OnMessageSentFailed+=new MessageSentFailedHandler(OnMessageSentFailed);
			m_MainControl.OnFileRecieving+=new FileRecvHandler(OnFileRecieving);
			m_MainControl.OnGroupAdded+=new GroupAddedHandler(OnGroupAdded);
			m_MainControl.Start(myInfo);
		}

		private void InitGroupList()
		{
			// Rebuilds the list from scratch. It is called again after a group is added, created
			// or deleted, and clearing the items drops the current selection.
			groupListView.Items.Clear();
			ArrayList groupInfoList=DataManager.GetGroupList();
			for(int i=0;i<groupInfoList.Count;i++)
			{
				GroupInfo gp=(GroupInfo)groupInfoList[i];
				ListViewItem item=new ListViewItem(gp.GroupName);
				// Only the first group from DataManager is the LAN group. It gets image 0 and
				// ListView group 0, and it is excluded from delete, join and exit in the context
				// menu. ChangeIconFace assumes the same i==0 rule. Other groups get image 1 when
				// joined and 3 when not.
				item.ImageIndex=(i==0)?0:((gp.GroupJoinFlag)?1:3);
				// The Tag holds the stored GroupInfo. The join, exit and delete handlers change
				// and save that same object.
				item.Tag=gp;
				item.Group=groupListView.Groups[(i==0)?0:1];
				groupListView.Items.Add(item);
			}
		}
		#endregion

		#region 主窗体
		/// <summary>
		/// 退出
		/// </summary>
		private void exitMenuItem_Click(object sender, EventArgs e)
		{
			// Closing raises FormClosing, which ends the whole process.
			this.Close();
		}

		/// <summary>
		/// 窗口关闭
		/// </summary>
		private void MainForm_FormClosing(object sender, FormClosingEventArgs e)
		{
			// The tray icon is hidden before the process is killed so it is not left behind. Then
			// the network side is closed. Kill ends every open chat and child window without
			// running their own closing code.
			this.notifyIcon.Visible=false;
			m_MainControl.Close();
			Process.GetCurrentProcess().Kill();
		}
		#endregion

		#region 设置窗体
		/// <summary>
		/// 打开设置窗体
		/// </summary>
		private void configurationMenuItem_Click(object sender, System.EventArgs e)
		{
			// The menu always opens tab 0; the auto-reply label opens tab 1.
			ShowConfigurationForm(0);
		}

		/// <summary>
		/// Creates the settings window only if none is open. It passes current own info, the master
		/// face list, the auto-reply setting and the stored server. In both cases it then switches
		/// to the requested tab and brings the window forward.
		/// </summary>
		private void ShowConfigurationForm(int tabPageIndex)
		{
			if(m_ConfigForm==null)
			{
				// The check mark shows that the settings window is open; OnConfigFormClosed clears
				// it.
				configurationMenuItem.Checked=true;
				m_ConfigForm=new ConfigurationForm(m_MainControl.GetMyInfo(),userFaceList,
					m_MainControl.GetAutoReply(),DataManager.GetUDPServer());
				m_ConfigForm.OnFormClosed+=new FormClosedHandler(OnConfigFormClosed);
				m_ConfigForm.Show();
			}
			m_ConfigForm.ShowTabPage(tabPageIndex);
			m_ConfigForm.BringToFront();
		}

		/// <summary>
		/// 显示自动回复设置窗口
		/// </summary>
		private void autoReplyLabel_Click(object sender, System.EventArgs e)
		{
			// The label text is empty while auto-reply is off, so clicks then do nothing.
			if(autoReplyLabel.Text!=string.Empty)
			{
				ShowConfigurationForm(1);
			}
		}

		/// <summary>
		/// 当设置窗口关闭
		/// </summary>
		private void OnConfigFormClosed()
		{
			// Changes apply only when the window closed with OK, and only the parts it reports as
			// changed.
			if(m_ConfigForm.DialogResult==DialogResult.OK)
			{
				if(m_ConfigForm.UserInfoChanged)
				{
					// Own profile changes update the user list row with the same IP, then
					// MainControl, then storage.
					UpdateUserInfo(m_ConfigForm.UserInfo);
					m_MainControl.SetMyInfo(m_ConfigForm.UserInfo);
					DataManager.SetUserInfo(m_ConfigForm.UserInfo);
				}
				if(m_ConfigForm.AutoReplyChanged)
				{
					if(m_ConfigForm.AutoReply.AutoReplyFlag)
						autoReplyLabel.Text=string.Format("自动回复：{0}",m_ConfigForm.AutoReply.AutoReplyMsg);
					else
						autoReplyLabel.Text=string.Empty;

					// The status strip is shown only while auto-reply is on, so the label is
					// hidden when it is empty.
					statusStrip.Visible=m_ConfigForm.AutoReply.AutoReplyFlag;
					m_MainControl.SetAutoReply(m_ConfigForm.AutoReply);
				}
				if(m_ConfigForm.UDPServerChanged)
				{
					DataManager.SetUDPServer(m_ConfigForm.UDPServer);
					// The new server is only stored. It takes effect after a restart.
					MessageBox.Show(this,"消息服务器的设置已经变更，请重新启动Easy Messenger!","Easy Messenger");
				}
			}
			configurationMenuItem.Checked=false;
			// Clearing the reference lets the next click create a fresh settings window.
			m_ConfigForm=null;
		}

		#endregion

		#region 关于对话框
		/// <summary>
		/// 打开关于对话框
		/// </summary>
		private void aboutMenuItem_Click(object sender, System.EventArgs e)
		{
			// Reuses the open About window if there is one; OnAboutFormClosed clears the
			// reference.
			if(m_AboutDlg==null)
			{
				m_AboutDlg=new AboutDialog();
				m_AboutDlg.OnFormClosed+=new FormClosedHandler(OnAboutFormClosed);
				m_AboutDlg.Show();
			}
			m_AboutDlg.Activate();
		}

		/// <summary>
		/// 当关于窗口关闭
		/// </summary>
		private void OnAboutFormClosed()
		{
			m_AboutDlg=null;
		}
		#endregion

		#region 用户相关
		/// <summary>
		/// 当用户登陆
		/// </summary>
		private void OnUserLogin(User loginUser)
		{
			// Invoke blocks the calling thread until AddUser2UserList has run on the UI thread.
			UserHandler handler=new UserHandler(AddUser2UserList);
			object[] param=new object[1];
			param[0]=loginUser;
			this.Invoke(handler,param);
		}

		/// <summary>
		/// Appends without checking for an existing row with the same IP. Every user goes into the
		/// single online group, and FaceIndex indexes both image lists built in Init.
		/// </summary>
		private void AddUser2UserList(User user)
		{
			lock(userListView)
			{
				ListViewItem item=new ListViewItem(user.UserName);
				item.ImageIndex=user.FaceIndex;
				item.Tag=user;

				item.Group=userListView.Groups[0];
				userListView.Items.Add(item);
			}
		}

		/// <summary>
		/// 当用户退出
		/// </summary>
		private void OnUserLogoff(User logoffUser)
		{
			UserHandler handler=new UserHandler(RemoveUserFromUserList);
			object[] param=new object[1];
			param[0]=logoffUser;
			this.Invoke(handler,param);
		}

		/// <summary>
		/// Matching is by IP only, so every row with that IP is removed.
		/// </summary>
		private void RemoveUserFromUserList(User user)
		{
			lock(userListView)
			{
				// From the end, so that removing an entry skips none after it.
				for(int i=this.userListView.Items.Count-1;i>=0;i--)
				{
					ListViewItem item=userListView.Items[i];
					User user_info=(User)item.Tag;
					if(user.IP.CompareTo(user_info.IP)==0)
					{
						userListView.Items.Remove(item);
					}
				}
			}
		}

		/// <summary>
		/// 当用户信息修改之后
		/// </summary>
		private void OnUserInfoUpdated(User user)
		{
			UserHandler handler=new UserHandler(UpdateUserInfo);
			object[] param=new object[1];
			param[0]=user;
			this.Invoke(handler,param);
		}

		/// <summary>
		/// Updates the first row whose IP matches and stops there; if none matches, nothing
		/// changes. OnConfigFormClosed also calls this directly for the own profile.
		/// </summary>
		private void UpdateUserInfo(User user)
		{
			lock(userListView)
			{
				for(int i=0;i<this.userListView.Items.Count;i++)
				{
					ListViewItem item=userListView.Items[i];
					User user_info=(User)item.Tag;
					if(user.IP.CompareTo(user_info.IP)==0)
					{
						item.Text=user.UserName;
						item.ImageIndex=user.FaceIndex;
						item.Tag=user;
						break;
					}
				}
			}
		}

		/// <summary>
		/// 查看信息
		/// </summary>
		private void userListView_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			lock(this)
			{
				// With no selection the tooltip is cleared.
				if(userListView.SelectedItems.Count>0)
				{
					ListViewItem item=userListView.SelectedItems[0];
					User user_info=(User)item.Tag;
					string strInfo,strRealName;
                    // An empty string means no real name is stored for that IP, and the shorter
                    // text without the name line is used.
                    strRealName=GetRealNameFromIP.GetName(user_info.IP);
                    if (strRealName != string.Empty)
                    {
                        //存在RealName
                        strInfo = string.Format("--------------------\n用户实名：{0}\nIP：{1}\n版本：{2}\n签名：\n{3}\n--------------------",
                            GetRealNameFromIP.GetName(user_info.IP),
                            user_info.IP,
                            user_info.EMVersion,
                            user_info.UserDiscribe);
                    }
                    else
                    {
                        strInfo = string.Format("--------------------\nIP：{0}\n版本：{1}\n签名：\n{2}\n--------------------",
                            user_info.IP,
                            user_info.EMVersion,
                            user_info.UserDiscribe);
                    }
					// The tooltip is attached to the whole list view, so it shows the last
					// selected user wherever the pointer rests over the list.
					toolTip.SetToolTip(userListView,strInfo);
				}
				else
				{
					toolTip.SetToolTip(userListView,string.Empty);
				}
			}
		}
		#endregion
		
		#region 消息接收事件处理
		/// <summary>
		/// Called by MainControl without Invoke. It queues the message and tries to deliver it at
		/// once, taking both locks in the same order as the timer and tray handlers.
		/// </summary>
		private void OnMessageRecieved(EMMessage message)
		{
			lock(m_ChatFormList.SyncRoot)
			{
				lock(m_MessageList.SyncRoot)
				{
					m_MessageList.Add(message);
					this.DispatchMessage();
				}
			}
		}
		#endregion

		#region 消息分发
		/// <summary>
		/// Retries delivery every tick, for example to a chat window opened since the message
		/// arrived, then advances the icon blink.
		/// </summary>
		private void timerForNotice_Tick(object sender, System.EventArgs e)
		{
			//主线程
			lock(m_ChatFormList.SyncRoot)
			{
				lock(m_MessageList.SyncRoot)
				{
					this.DispatchMessage();
					this.ChangeIconFace();
				}
			}
		}

		/// <summary>
		/// While messages are queued, the tray icon flips frame on every tick; with none queued it
		/// rests on frame 0. On frame 0 every user, group and tab icon returns to normal. On frame
		/// 1 the rows with pending messages show the alert image, so those rows blink in step with
		/// the tray.
		/// </summary>
		private void ChangeIconFace()
		{
			if(m_MessageList.Count>0)
			{
				if(notifyIcon.Icon==m_EMIcon0)
					notifyIcon.Icon=m_EMIcon1;
				else
					notifyIcon.Icon=m_EMIcon0;
			}
			else
			{
				notifyIcon.Icon=m_EMIcon0;
			}
			if(notifyIcon.Icon==m_EMIcon0)
			{
				for(int i=0;i<userListView.Items.Count;i++)
				{
					User user=(User)userListView.Items[i].Tag;
					userListView.Items[i].ImageIndex=user.FaceIndex;
				}
				for(int i=0;i<groupListView.Items.Count;i++)
				{
					// Image 3 marks a group that is not joined and is left unchanged. Other groups
					// get 0 for the first (LAN) group and 1 for the rest.
					if(groupListView.Items[i].ImageIndex!=3)
						groupListView.Items[i].ImageIndex=(i==0)?0:1;
				}
				if(tabPage1.ImageIndex!=0)
					tabPage1.ImageIndex=0;
				if(tabPage2.ImageIndex!=1)
					tabPage2.ImageIndex=1;
			}
			else
			{
				bool havemessage=false;
				for(int i=0;i<userListView.Items.Count;i++)
				{
					User user=(User)userListView.Items[i].Tag;
					if(this.HaveMessage(user))
					{
						// The last face image is used as the alert image. With the 241 keys set in
						// the designer list, that is index 240.
						userListView.Items[i].ImageIndex=userFaceList.Images.Count-1;
						havemessage=true;
					}
					else
					{
						userListView.Items[i].ImageIndex=user.FaceIndex;
					}
				}
				if(havemessage)
				{
					// Tab image 3 flags the tab. Frame 0 sets it back, so the flag blinks too.
					if(tabPage1.ImageIndex!=3)
						tabPage1.ImageIndex=3;
				}
				havemessage=false;
				for(int i=0;i<groupListView.Items.Count;i++)
				{
					GroupInfo groupinfo=(GroupInfo)groupListView.Items[i].Tag;
					if(this.HaveMessage(groupinfo))
					{
						// Group image 2 is the alert image; a group that is not joined still gets
						// it while it has queued messages.
						groupListView.Items[i].ImageIndex=2;
						havemessage=true;
					}
					else if(groupListView.Items[i].ImageIndex!=3)
						groupListView.Items[i].ImageIndex=(i==0)?0:1;
				}
				if(havemessage)
				{
					if(tabPage2.ImageIndex!=3)
						tabPage2.ImageIndex=3;
				}
			}
		}

		/// <summary>
		/// True if any queued message that is not a group message came from this IP.
		/// </summary>
		private bool HaveMessage(User userInfo)
		{
			for(int i=0;i<m_MessageList.Count;i++)
			{
				EMMessage emmsg=(EMMessage)m_MessageList[i];
				if(emmsg.Type!=MessageType.GroupMessage)
				{
					if(emmsg.From.IP.CompareTo(userInfo.IP)==0)
						return true;
				}
			}
			return false;
		}

		/// <summary>
		/// True if any queued group message carries this group's ID.
		/// </summary>
		private bool HaveMessage(GroupInfo groupInfo)
		{
			for(int i=0;i<m_MessageList.Count;i++)
			{
				EMMessage emmsg=(EMMessage)m_MessageList[i];
				if(emmsg.Type==MessageType.GroupMessage)
				{
					if(emmsg.GroupID.CompareTo(groupInfo.GroupID)==0)
						return true;
				}
			}
			return false;
		}			

		/// <summary>
		/// 消息分发
		/// </summary>
		private void DispatchMessage()
		{
			// Gives each queued message to the first open window it belongs to. A group message
			// goes to the group window with the same GroupID; any other type goes to the private
			// window talking with the sender's IP. Delivered messages are removed, and the rest
			// stay in order. Callers hold both list locks.
			int count=m_MessageList.Count;
			for(int i=0;i<count;i++)
			{
				EMMessage message=(EMMessage)m_MessageList[i];
				foreach(ChatForm form in m_ChatFormList)
				{
					if(message.Type==MessageType.GroupMessage)
					{
						if(form.IsPrivateChat || form.GroupInfo.GroupID.CompareTo(message.GroupID)!=0)
							continue;
						form.OnMessageReceived(message);
						// Stepping back keeps the loop on the next message after RemoveAt shifts
						// the list. For example, with 3 queued and index 1 delivered, i becomes 0,
						// then 1 again, which now holds the former third message.
						m_MessageList.RemoveAt(i--);count--;
						break;
					}
					else
					{
						if(form.IsPrivateChat && form.TalkingWith.IP.CompareTo(message.From.IP)==0)
						{
							form.OnMessageReceived(message);
							m_MessageList.RemoveAt(i--);count--;
							break;							
						}
					}
				}
			}
			count=m_MessageList.Count;
			if(count>0)
			{
				// The tray tooltip shows the unread count until the queue is empty.
				notifyIcon.Text=String.Format("您有{0}条未读消息！",count);
			}
			else
			{
				notifyIcon.Text="Easy Messenger 2010新年版";
			}
		}	
		#endregion

		#region 消息发送事件处理
		/// <summary>
		/// 消息发送错误
		/// </summary>
		private void OnMessageSentFailed(Exception e, EMMessage message)
		{
		}
		#endregion

		#region 与在线用户交谈
		/// <summary>
		/// 与某用户交谈
		/// </summary>
		private void userListView_DoubleClick(object sender, System.EventArgs e)
		{
			lock(m_ChatFormList.SyncRoot)
			{
				// Reuses an existing private window for that IP, restoring it if minimized;
				// otherwise a new one opens. Queued messages reach a new window on the next
				// dispatch.
				if(userListView.SelectedItems.Count>0)
				{
					User userInfo=(User)userListView.SelectedItems[0].Tag;
					ChatForm chatForm=FindChatForm(userInfo);
					if(chatForm!=null)
					{
						if(chatForm.WindowState==FormWindowState.Minimized)
							chatForm.WindowState=FormWindowState.Normal;
						chatForm.Activate();
					}
					else
					{
						AddNewChatForm(userInfo);
					}
				}
			}
		}

		/// <summary>
		/// 进入群
		/// </summary>
		private void groupListView_MouseDoubleClick(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			lock(m_ChatFormList.SyncRoot)
			{
				if(groupListView.SelectedItems.Count>0)
				{
					GroupInfo groupInfo=(GroupInfo)groupListView.SelectedItems[0].Tag;
					// Double-clicking a group that is not joined does nothing.
					if(groupInfo.GroupJoinFlag)
					{
						ChatForm chatForm=FindChatForm(groupInfo);
						if(chatForm!=null)
						{
							if(chatForm.WindowState==FormWindowState.Minimized)
								chatForm.WindowState=FormWindowState.Normal;
							chatForm.Activate();
						}
						else
						{
							AddNewChatForm(groupInfo);
						}
					}
				}
			}
		}
		#endregion

		#region 处理接收文件
		private void OnFileRecieving(FileRecver fileRecver)
		{
			// Marshals the file offer to the UI thread, because it creates or updates windows.
			FileRecvHandler handler=new FileRecvHandler(OnFileRecievingInvokeFun);
			object[] obj=new object[1];
			obj[0]=fileRecver;
			this.Invoke(handler,obj);
		}

		private void OnFileRecievingInvokeFun(FileRecver fileRecver)
		{
			lock(m_ChatFormList.SyncRoot)
			{
				// A file offer always lands in a private window with the sender, and one is opened
				// if needed.
				ChatForm cf=FindChatForm(fileRecver.From);
				if(cf!=null)
				{
					cf.OnFileRecieving(fileRecver);
				}
				else
				{
					cf=AddNewChatForm(fileRecver.From);
					cf.OnFileRecieving(fileRecver);
				}
			}
		}
		#endregion

		#region 加入团体
		private void OnGroupAdded(User from, GroupInfo groupInfo)
		{
			GroupAddedHandler handler=new GroupAddedHandler(OnGroupAddedInvokeFun);
			object[] obj=new object[2];
			obj[0]=from;
			obj[1]=groupInfo;
			this.Invoke(handler,obj);
		}

		private void OnGroupAddedInvokeFun(User from, GroupInfo groupInfo)
		{
			// The sender and group arguments are not read. The list simply shows whatever
			// DataManager now holds.
			InitGroupList();
		}

		#endregion

		#region 聊天窗口相关

		/// <summary>
		/// 查找对话窗口
		/// </summary>
		private ChatForm FindChatForm(User userInfo)
		{
			// Returns the first private window whose partner has this IP, or null.
			foreach(ChatForm cf in m_ChatFormList)
			{
				if(cf.IsPrivateChat && cf.TalkingWith.IP.CompareTo(userInfo.IP)==0)
				{
					return cf;
				}
			}
			return null;
		}

		/// <summary>
		/// Returns the first group window with this GroupID, or null.
		/// </summary>
		private ChatForm FindChatForm(GroupInfo groupInfo)
		{
			foreach(ChatForm cf in m_ChatFormList)
			{
				if(!cf.IsPrivateChat && cf.GroupInfo.GroupID.CompareTo(groupInfo.GroupID)==0)
				{
					return cf;
				}
			}
			return null;
		}

		/// <summary>
		/// 新建对话窗口
		/// </summary>
		private ChatForm AddNewChatForm(User from)
		{
			// The window is registered before it is shown. It sends through
			// MainControl.SendMessage and reports closing to OnChatFormClosing, which removes it
			// from the list. It receives the master face list and both keyword tables.
			ChatForm cf=new ChatForm(m_MainControl.GetMyInfo(),from,userFaceList,m_ADKeywords,m_LinkADList);
			m_ChatFormList.Add(cf);
			cf.SendMessage+=new MessageHandler(m_MainControl.SendMessage);
			cf.OnChatFormClosing+=new ChatFormClosingHandler(OnChatFormClosing);
			cf.Show();
			return cf;
		}

		/// <summary>
		/// 新建群聊窗口
		/// </summary>
		private ChatForm AddNewChatForm(GroupInfo groupInfo)
		{
			// A group window gets the 18 px face list built in Init and a callback that reads the
			// current user list from MainControl.
			ChatForm cf=new ChatForm(m_MainControl.GetMyInfo(),groupInfo,userListView.SmallImageList,
				new GetUserListHandler(m_MainControl.GetUserList),m_ADKeywords,m_LinkADList);
			m_ChatFormList.Add(cf);
			cf.SendMessage+=new MessageHandler(m_MainControl.SendMessage);
			cf.OnChatFormClosing+=new ChatFormClosingHandler(OnChatFormClosing);
			cf.Show();
			return cf;
		}

		/// <summary>
		/// 当聊天窗口关闭
		/// </summary>
		private void OnChatFormClosing(ChatForm chatForm)
		{
			// Runs on the UI thread from the closing window. After removal, DispatchMessage no
			// longer delivers to that window.
			lock(m_ChatFormList.SyncRoot)
			{
				m_ChatFormList.Remove(chatForm);
			}
		}
		#endregion

		#region 消息提示
		/// <summary>
		/// 在系统栏图标上双击
		/// </summary>
		private void notifyIcon_MouseDoubleClick(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			lock(m_ChatFormList.SyncRoot)
			{
				lock(m_MessageList.SyncRoot)
				{
					// Delivers what it can first, so only messages without an open window remain.
					this.DispatchMessage();
					if(m_MessageList.Count>0)
					{
						// Opens a window for the oldest remaining message. For a group message the
						// group is looked up by ID and nothing opens if it is unknown. The message
						// itself reaches the new window on the next timer tick.
						EMMessage message=(EMMessage)m_MessageList[0];
						if(message.Type==MessageType.GroupMessage)
						{
							GroupInfo groupInfo=DataManager.GetGroupInfoByID(message.GroupID);
							if(groupInfo!=null)
								AddNewChatForm(groupInfo);
						}
						else
						{
							AddNewChatForm(message.From);
						}
					}
					else
					{
						// With nothing queued, a double-click toggles the main window between
						// shown and hidden.
						if(this.WindowState==FormWindowState.Minimized)
						{
							this.Visible=true;
							this.WindowState=FormWindowState.Normal;
						}
						else
						{
							this.WindowState=FormWindowState.Minimized;
							this.Visible=false;
						}
					}
				}
			}
		}
		#endregion

		#region 隐藏和显示

		private void MainForm_SizeChanged(object sender, System.EventArgs e)
		{
			// Minimizing hides the form. ShowInTaskbar is false, so after that it is reachable
			// only from the tray.
			if(this.WindowState==FormWindowState.Minimized)
			{
				this.Visible=false;
			}
		}
		#endregion

		#region 讨论组
		private void contextMenuGroupListView_Opening(object sender, System.ComponentModel.CancelEventArgs e)
		{
			// Create is always enabled; the other three start disabled each time the menu opens.
			this.toolStripMenuItemDeleteGroup.Enabled=false;
			this.toolStripMenuItemJoinGroup.Enabled=false;
			this.toolStripMenuItemExitGroup.Enabled=false;
			if(this.groupListView.SelectedItems.Count>0)
			{
				GroupInfo groupInfo=(GroupInfo)groupListView.SelectedItems[0].Tag;
				// Only an item outside ListView group 0, the LAN group, can be deleted. Join or
				// exit is offered according to its current join flag.
				if(!groupListView.SelectedItems[0].Group.Equals(this.groupListView.Groups[0]))
				{
					this.toolStripMenuItemDeleteGroup.Enabled=true;
					this.toolStripMenuItemJoinGroup.Enabled=!groupInfo.GroupJoinFlag;
					this.toolStripMenuItemExitGroup.Enabled=groupInfo.GroupJoinFlag;
				}
			}
		}
		#endregion

		#region 收藏夹
		private void contextMenuStripUrlListView_Opening(object sender, System.ComponentModel.CancelEventArgs e)
		{
			// Delete is enabled only when a link is selected, because its handler reads
			// SelectedItems[0].
			if(urlListView.SelectedItems.Count>0)
			{
				toolStripMenuItemDeleteUrl.Enabled=true;
			}
			else
			{
				toolStripMenuItemDeleteUrl.Enabled=false;
			}
		}

		#endregion

		#region 设置用户列表显示风格
		private void toolStripMenuItemLargeFace_Click(object sender, System.EventArgs e)
		{
			// The view switches at once, and the choice is saved for the next start.
			userListView.View=View.Tile;
			SetUserFaceDisplyStyle(true);
		}

		private void toolStripMenuItemSmallFace_Click(object sender, System.EventArgs e)
		{
			userListView.View=View.Details;
			SetUserFaceDisplyStyle(false);
		}

		private void toolStripMenuItemRealName_Click(object sender, System.EventArgs e)
		{
			//实名
            User user_info = (User)userListView.SelectedItems[0].Tag;
            string strName=GetRealNameFromIP.GetName(user_info.IP);
            RealNameForm realForm = new RealNameForm(strName);
            realForm.ShowDialog();
            if(realForm.DialogResult==DialogResult.OK)
            {
                // The name is stored by IP and appears in the tooltip on the next selection
                // change.
                GetRealNameFromIP.SetName(user_info.IP, realForm.m_UserName);
            }
		}

		private void contextMenuStripUserListView_Opening(object sender, System.ComponentModel.CancelEventArgs e)
		{
			// The check marks are refreshed from storage each time the menu opens.
			this.toolStripMenuItemLargeFace.Checked=DataManager.GetUserFaceStyle();
			this.toolStripMenuItemSmallFace.Checked=!(this.toolStripMenuItemLargeFace.Checked);
			if(this.userListView.SelectedItems.Count==1)
			{
				this.toolStripMenuItemRealName.Enabled=true;
			}
			else
			{
				this.toolStripMenuItemRealName.Enabled=false;
			}
		}

		/// <summary>
		/// Keeps both check marks and the stored style in step; Init reads that stored style on the
		/// next start.
		/// </summary>
		private void SetUserFaceDisplyStyle(bool isLargeFace)
		{
			toolStripMenuItemLargeFace.Checked=isLargeFace;
			toolStripMenuItemSmallFace.Checked=!isLargeFace;
			DataManager.SetUserFaceStyle(isLargeFace);
		}
		#endregion

		#region 设置最小化到托盘和窗体显示
		private void toolStripMenuItemShowWnd_Click(object sender, System.EventArgs e)
		{
			// The form is made visible before it is restored. Restoring raises SizeChanged, whose
			// handler hides only a minimized form.
			this.Visible=true;
			this.WindowState=FormWindowState.Normal;
		}

		private void toolStripMenuItemHideWnd_Click(object sender, System.EventArgs e)
		{
			this.WindowState=FormWindowState.Minimized;
			this.Visible=false;
		}

		private void contextMenuStripNotifyIcon_Opening(object sender, System.ComponentModel.CancelEventArgs e)
		{
			// Only one of Show and Hide is enabled, according to whether the form is visible now.
			this.toolStripMenuItemHideWnd.Enabled=this.Visible;
			this.toolStripMenuItemShowWnd.Enabled=!(this.Visible);
		}

		#endregion

		#region 小工具
		private void toolsListView_DoubleClick(object sender, System.EventArgs e)
		{
			if(this.toolsListView.SelectedItems.Count>0)
			{
				// The Tag holds an executable file name, resolved under a Tools folder in the
				// startup folder. For example, AutoShutdown.exe runs Tools\AutoShutdown.exe from
				// there.
				string strProc=(string)toolsListView.SelectedItems[0].Tag;
				string strProcPath=Application.StartupPath;
				strProcPath=Path.Combine(strProcPath,@"Tools");
				strProcPath=Path.Combine(strProcPath,strProc);
				Process.Start(strProcPath);
			}
		}
		#endregion

		#region 创建讨论组

		private void toolStripMenuItemCreateGroup_Click(object sender, System.EventArgs e)
		{
			// Reuses the open window if there is one; AddGroupFormClosed clears the reference.
			if(m_AddGroupForm==null)
			{
				m_AddGroupForm=new AddGroupForm();
				m_AddGroupForm.OnFormClosed+=new FormClosedHandler(AddGroupFormClosed);
				m_AddGroupForm.Show();
			}
			m_AddGroupForm.Activate();
		}

		private void AddGroupFormClosed()
		{
			if(m_AddGroupForm.DialogResult==DialogResult.OK)
			{
				// The new group's ID is the hash code of the current time as a string. It starts
				// joined and is saved before the list is rebuilt.
				GroupInfo groupInfo=new GroupInfo(m_AddGroupForm.GroupName,m_AddGroupForm.GroupDescribe,System.DateTime.Now.GetHashCode().ToString(),true);
				DataManager.SetGroupInfo(groupInfo);
				InitGroupList();
			}
			m_AddGroupForm=null;
		}

		private void toolStripMenuItemDeleteGroup_Click(object sender, System.EventArgs e)
		{
			// This item is enabled only when a group other than the LAN group is selected.
			GroupInfo groupInfo=(GroupInfo)groupListView.SelectedItems[0].Tag;
			DialogResult dr=MessageBox.Show(this,string.Format("即将删除讨论组：{0}。\n是否继续？",groupInfo.GroupName),
				"删除确认",MessageBoxButtons.YesNo,MessageBoxIcon.Question,MessageBoxDefaultButton.Button2);
			if(dr==DialogResult.Yes)
			{
				// A joined group is left first, so its queued messages and window go away and
				// MainControl is told, before it is removed from storage.
				if(groupInfo.GroupJoinFlag)
				{
					QuitGroup(groupInfo);
				}
				DataManager.DeleteGroupInfo(groupInfo);
				InitGroupList();
			}
		}

		private void toolStripMenuItemJoinGroup_Click(object sender, System.EventArgs e)
		{
			// Acts on the selected group, which the menu's opening handler checked is not joined.
			SetGroupState(true);
		}

		private void toolStripMenuItemExitGroup_Click(object sender, System.EventArgs e)
		{
			GroupInfo groupInfo=(GroupInfo)groupListView.SelectedItems[0].Tag;
			QuitGroup(groupInfo);
		}
		
		/// <summary>
		/// Queued messages for the group are dropped first, so none can be dispatched during the
		/// steps that follow. Then its window closes, the stored join flag is cleared, and
		/// MainControl is told. SetGroupState acts on the selected list item, and both callers pass
		/// the group of that selected item.
		/// </summary>
		private void QuitGroup(GroupInfo groupInfo)
		{
			DeleteMessage(groupInfo);
			CloseGroupChatForm(groupInfo);
			SetGroupState(false);
			m_MainControl.QuitGroup(groupInfo);
		}

		private void CloseGroupChatForm(GroupInfo groupInfo)
		{
			lock(m_ChatFormList.SyncRoot)
			{
				// The form is taken out of the list before Close, so DispatchMessage cannot
				// deliver to it.
				for(int i=0;i<m_ChatFormList.Count;i++)
				{
					ChatForm chatForm=(ChatForm)m_ChatFormList[i];
					if(!chatForm.IsPrivateChat && (chatForm.GroupInfo.GroupID==groupInfo.GroupID))
					{
						m_ChatFormList.Remove(chatForm);
						chatForm.Close();
					}
				}
			}
		}

		private void DeleteMessage(GroupInfo groupInfo)
		{
			lock(m_MessageList.SyncRoot)
			{
				// Runs from the end, so removing a message skips none before it.
				for(int i=m_MessageList.Count-1;i>=0;i--)
				{
					EMMessage emmsg=(EMMessage)m_MessageList[i];
					if(emmsg.Type==MessageType.GroupMessage && emmsg.GroupID==groupInfo.GroupID)
					{
						m_MessageList.Remove(emmsg);
					}
				}
			}
		}

		private void SetGroupState(bool joinFlag)
		{
			if(groupListView.SelectedItems.Count>0)
			{
				GroupInfo groupInfo=(GroupInfo)groupListView.SelectedItems[0].Tag;
				// Changes the GroupInfo in the item's Tag in place and saves it. Image 1 marks a
				// joined group and 3 one that is not joined, the same codes InitGroupList and
				// ChangeIconFace use.
				groupInfo.GroupJoinFlag=joinFlag;
				groupListView.SelectedItems[0].ImageIndex=(joinFlag?1:3);
				DataManager.SetGroupInfo(groupInfo);
			}
		}
		#endregion

		#region 收藏

		private void toolStripMenuItemAddUrl_Click(object sender, System.EventArgs e)
		{
			if(m_LinkForm==null)
			{
				m_LinkForm=new LinkForm();
				// Unlike the other child windows, this one appears in the taskbar and opens
				// centred on the screen.
				m_LinkForm.ShowInTaskbar=true;
				m_LinkForm.StartPosition=FormStartPosition.CenterScreen;
				m_LinkForm.OnFormClosed+=new FormClosedHandler(OnLinkFormClosed);
				m_LinkForm.Show();
			}
			m_LinkForm.Activate();
		}

		private void OnLinkFormClosed()
		{
			try
			{
				// On OK the link is stored and the list rebuilt. An exception from storing is
				// shown as a warning instead of propagating, and the reference is cleared either
				// way.
				if(m_LinkForm.DialogResult==DialogResult.OK)
				{
					DataManager.AddUrl(m_LinkForm.LinkText,m_LinkForm.LinkURL);
					this.InitUrlList();
				}
			}
			catch (Exception err)
			{
				MessageBox.Show(
					this,err.Message,this.Text,MessageBoxButtons.OK,MessageBoxIcon.Warning,MessageBoxDefaultButton.Button1);
			}
			m_LinkForm=null;
		}

		private void toolStripMenuItemDeleteUrl_Click(object sender, System.EventArgs e)
		{
			// Reached only with a selection, because the menu's opening handler disables this item
			// otherwise.
			URLInfo urlInfo=(URLInfo)urlListView.SelectedItems[0].Tag;
			DialogResult dr=MessageBox.Show(this,string.Format("即将删除超链接：{0}。\n是否继续？",urlInfo.URLText),
				"删除确认",MessageBoxButtons.YesNo,MessageBoxIcon.Question,MessageBoxDefaultButton.Button2);
			if(dr==DialogResult.Yes)
			{
				DataManager.DeleteUrl(urlInfo);
				InitUrlList();
			}
		}

		private void InitUrlList()
		{
			urlListView.Items.Clear();
			ArrayList urlList=DataManager.GetUrlList();
			foreach(URLInfo url in urlList)
			{
				// Every link uses image 2 of controlImageList, and the list view sorts its items
				// by text, ascending.
				ListViewItem item=new ListViewItem(url.URLText,2);
				item.Tag=url;
				item.Group=urlListView.Groups[0];
				urlListView.Items.Add(item);
			}
		}

		private void urlListView_DoubleClick(object sender, System.EventArgs e)
		{
			if(urlListView.SelectedItems.Count>0)
			{
				URLInfo url=(URLInfo)urlListView.SelectedItems[0].Tag;
				// Opens the stored link with the shell's default handler.
				Process.Start(url.URLLink);
			}
		}
		#endregion

		#region 皮肤
		/// <summary>
		/// Each skin handler loads its .ssk file from the skin folder and stores the item's
		/// position in the skin menu. Init clicks that position on the next start, so reordering or
		/// inserting menu items changes which skin a stored index selects.
		/// </summary>
		private void noSkinToolStripMenuItem_Click(object sender, EventArgs e)
		{
			this.skinEngine1.SkinFile=Path.Combine(Application.StartupPath,"skin\\none.ssk");
			DataManager.SetSkinIndex(this.skinMenuItem.DropDownItems.IndexOf(this.noSkinToolStripMenuItem));
		}

		private void calmnessToolStripMenuItem_Click(object sender, EventArgs e)
		{
			this.skinEngine1.SkinFile=Path.Combine(Application.StartupPath,"skin\\calmness.ssk");
			DataManager.SetSkinIndex(this.skinMenuItem.DropDownItems.IndexOf(this.calmnessToolStripMenuItem));
		}
		private void deepCyanToolStripMenuItem_Click(object sender, EventArgs e)
		{
			this.skinEngine1.SkinFile=Path.Combine(Application.StartupPath,"skin\\deepCyan.ssk");
			DataManager.SetSkinIndex(this.skinMenuItem.DropDownItems.IndexOf(this.deepCyanToolStripMenuItem));
		}

		private void diamondBlueToolStripMenuItem_Click(object sender, EventArgs e)
		{
			this.skinEngine1.SkinFile=Path.Combine(Application.StartupPath,"skin\\diamondBlue.ssk");
			DataManager.SetSkinIndex(this.skinMenuItem.DropDownItems.IndexOf(this.diamondBlueToolStripMenuItem));
		}

		private void eighteenToolStripMenuItem_Click(object sender, EventArgs e)
		{
			this.skinEngine1.SkinFile=Path.Combine(Application.StartupPath,"skin\\eighteen.ssk");
			DataManager.SetSkinIndex(this.skinMenuItem.DropDownItems.IndexOf(this.eighteenToolStripMenuItem));
		}

		private void emeraldToolStripMenuItem_Click(object sender, EventArgs e)
		{
			this.skinEngine1.SkinFile=Path.Combine(Application.StartupPath,"skin\\emerald.ssk");
			DataManager.SetSkinIndex(this.skinMenuItem.DropDownItems.IndexOf(this.emeraldToolStripMenuItem));
		}

		private void glassBrownToolStripMenuItem_Click(object sender, EventArgs e)
		{
			this.skinEngine1.SkinFile=Path.Combine(Application.StartupPath,"skin\\glassBrown.ssk");
			DataManager.SetSkinIndex(this.skinMenuItem.DropDownItems.IndexOf(this.glassBrownToolStripMenuItem));
		}

		private void longhornToolStripMenuItem_Click(object sender, EventArgs e)
		{
			this.skinEngine1.SkinFile=Path.Combine(Application.StartupPath,"skin\\longhorn.ssk");
			DataManager.SetSkinIndex(this.skinMenuItem.DropDownItems.IndexOf(this.longhornToolStripMenuItem));
		}

		private void macOSToolStripMenuItem_Click(object sender, EventArgs e)
		{
			this.skinEngine1.SkinFile=Path.Combine(Application.StartupPath,"skin\\macOS.ssk");
			DataManager.SetSkinIndex(this.skinMenuItem.DropDownItems.IndexOf(this.macOSToolStripMenuItem));
		}

		private void midsummerToolStripMenuItem_Click(object sender, EventArgs e)
		{
			this.skinEngine1.SkinFile=Path.Combine(Application.StartupPath,"skin\\midsummer.ssk");
			DataManager.SetSkinIndex(this.skinMenuItem.DropDownItems.IndexOf(this.midsummerToolStripMenuItem));
		}

		private void mP10ToolStripMenuItem_Click(object sender, EventArgs e)
		{
			this.skinEngine1.SkinFile=Path.Combine(Application.StartupPath,"skin\\mP10.ssk");
			DataManager.SetSkinIndex(this.skinMenuItem.DropDownItems.IndexOf(this.mP10ToolStripMenuItem));
		}

		private void mSNToolStripMenuItem_Click(object sender, EventArgs e)
		{
			this.skinEngine1.SkinFile=Path.Combine(Application.StartupPath,"skin\\mSN.ssk");
			DataManager.SetSkinIndex(this.skinMenuItem.DropDownItems.IndexOf(this.mSNToolStripMenuItem));
		}

		private void oneBlueToolStripMenuItem_Click(object sender, EventArgs e)
		{
			this.skinEngine1.SkinFile=Path.Combine(Application.StartupPath,"skin\\oneBlue.ssk");
			DataManager.SetSkinIndex(this.skinMenuItem.DropDownItems.IndexOf(this.oneBlueToolStripMenuItem));
		}

		private void pageToolStripMenuItem_Click(object sender, EventArgs e)
		{
			this.skinEngine1.SkinFile=Path.Combine(Application.StartupPath,"skin\\page.ssk");
			DataManager.SetSkinIndex(this.skinMenuItem.DropDownItems.IndexOf(this.pageToolStripMenuItem));
		}

		private void realOneToolStripMenuItem_Click(object sender, EventArgs e)
		{
			this.skinEngine1.SkinFile=Path.Combine(Application.StartupPath,"skin\\realOne.ssk");
			DataManager.SetSkinIndex(this.skinMenuItem.DropDownItems.IndexOf(this.realOneToolStripMenuItem));
		}

		private void silverToolStripMenuItem_Click(object sender, EventArgs e)
		{
			this.skinEngine1.SkinFile=Path.Combine(Application.StartupPath,"skin\\silver.ssk");
			DataManager.SetSkinIndex(this.skinMenuItem.DropDownItems.IndexOf(this.silverToolStripMenuItem));
		}

		private void sportsBlackToolStripMenuItem_Click(object sender, EventArgs e)
		{
			this.skinEngine1.SkinFile=Path.Combine(Application.StartupPath,"skin\\sportsBlack.ssk");
			DataManager.SetSkinIndex(this.skinMenuItem.DropDownItems.IndexOf(this.sportsBlackToolStripMenuItem));
		}

		private void steelBlackToolStripMenuItem_Click(object sender, EventArgs e)
		{
			this.skinEngine1.SkinFile=Path.Combine(Application.StartupPath,"skin\\steelBlack.ssk");
			DataManager.SetSkinIndex(this.skinMenuItem.DropDownItems.IndexOf(this.steelBlackToolStripMenuItem));
		}

		private void vista1ToolStripMenuItem_Click(object sender, EventArgs e)
		{
			this.skinEngine1.SkinFile=Path.Combine(Application.StartupPath,"skin\\vista1.ssk");
			DataManager.SetSkinIndex(this.skinMenuItem.DropDownItems.IndexOf(this.vista1ToolStripMenuItem));
		}

		private void vista2ToolStripMenuItem_Click(object sender, EventArgs e)
		{
			this.skinEngine1.SkinFile=Path.Combine(Application.StartupPath,"skin\\vista2.ssk");
			DataManager.SetSkinIndex(this.skinMenuItem.DropDownItems.IndexOf(this.vista2ToolStripMenuItem));
		}

		private void warmToolStripMenuItem_Click(object sender, EventArgs e)
		{
			this.skinEngine1.SkinFile=Path.Combine(Application.StartupPath,"skin\\warm.ssk");
			DataManager.SetSkinIndex(this.skinMenuItem.DropDownItems.IndexOf(this.warmToolStripMenuItem));
		}

		private void waveToolStripMenuItem_Click(object sender, EventArgs e)
		{
			this.skinEngine1.SkinFile=Path.Combine(Application.StartupPath,"skin\\wave.ssk");
			DataManager.SetSkinIndex(this.skinMenuItem.DropDownItems.IndexOf(this.waveToolStripMenuItem));
		}

		private void xPSilverToolStripMenuItem_Click(object sender, EventArgs e)
		{
			this.skinEngine1.SkinFile=Path.Combine(Application.StartupPath,"skin\\xpSilver.ssk");
			DataManager.SetSkinIndex(this.skinMenuItem.DropDownItems.IndexOf(this.xPSilverToolStripMenuItem));		
		}

		private void skinMenuItem_DropDownItemClicked(object sender, ToolStripItemClickedEventArgs e)
		{
			// The foreach casts every entry to ToolStripMenuItem, so this menu must hold only menu
			// items and no separators.
			foreach(ToolStripMenuItem tm in this.skinMenuItem.DropDownItems)
			{
				// Clears the check mark on every skin entry whenever any of them is clicked.
				tm.Checked=false;
			}
		}
		#endregion
	}
}
