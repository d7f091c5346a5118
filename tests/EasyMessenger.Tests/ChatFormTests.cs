/*
 * Tests ChatForm both alone and wired to the shared MainControl. Private and group chats are
 * tested alone, with SendMessage caught by a lambda and messages fed in directly. Other tests wire
 * SendMessage to the fixture's control and chat with the test process's own online user, so
 * packets make a real round trip. Those cover folder transfer, group invitations and custom faces.
 * The tests also check the details panel toggle and ad keyword links.
 */
using System;
using System.Collections;
using System.Drawing;
using System.IO;
using System.Threading;
using System.Reflection;
using System.Windows.Forms;
using System.Xml;
using EasyMessenger.ClassLib;
using EasyMessenger.GUI;
using Xunit;

namespace EasyMessenger.Tests
{
    /// <summary>The chat window as MainForm joins it: SendMessage out, messages and offers in.</summary>
    [Collection("MainControl")]
    public class ChatFormTests
    {
        readonly MainControlFixture m_Fixture;
        /// <summary>
        /// Fixed users for the window-only tests. No network traffic is addressed to them, because
        /// their chats never reach MainControl.
        /// </summary>
        static readonly User Me = new User("我", "10.2.0.1", 1, "", "1", "10.2.0.1", "");
        static readonly User Peer = new User("对方", "10.2.0.2", 2, "签名", "1", "10.2.0.2", "");

        public ChatFormTests(MainControlFixture fixture)
        {
            m_Fixture = fixture;
        }

        /// <summary>
        /// The chat is shown so that its controls and handle exist before the test types, clicks or
        /// posts messages from another thread.
        /// </summary>
        static ChatForm Private()
        {
            var chat = new ChatForm(Me, Peer, new ImageList(), new Hashtable(), new Hashtable());
            chat.Show();
            return chat;
        }

        static string History(ChatForm chat)
        {
            return Ui.Find<RichTextBox>(chat, "historyBox").Text;
        }

        [Fact]
        public void APrivateChatSendsToThePeerAndKeepsTheTextWhenSendingFails()
        {
            ChatForm chat = Private();
            EMMessage sent = null;
            // SendMessage can be subscribed to with += here and replaced with = below, so it is a
            // public delegate the test can swap.
            chat.SendMessage += m => sent = m;
            Ui.Type(chat, "inputBox", "你好");
            Ui.Click(chat, "sendButton");
            Assert.Equal(MessageType.P2PMessage, sent.Type);
            Assert.Same(Me, sent.From);
            Assert.Same(Peer, sent.To);
            Assert.Equal("你好", sent.MsgContent);
            Assert.Contains("你好", History(chat));
            Assert.Equal("", Ui.Find<TextBox>(chat, "inputBox").Text);

            // The handler is replaced, not added to, so this send only throws. The exception text
            // must appear in the history, and the typed text must stay in the input box so it can
            // be sent again.
            chat.SendMessage = m => { throw new Exception("对不起,该用户目前不在线!"); };
            Ui.Type(chat, "inputBox", "还在吗");
            Ui.Click(chat, "sendButton");
            Assert.Contains("对不起,该用户目前不在线!", History(chat));
            Assert.Equal("还在吗", Ui.Find<TextBox>(chat, "inputBox").Text);
            chat.Close();
        }

        [Fact]
        public void AGroupChatSendsToTheGroupAndShowsAMessageFromTheNetworkThread()
        {
            var group = new GroupInfo("讨论组", "", "-777", true);
            var chat = new ChatForm(Me, group, new ImageList(), () => new ArrayList(), new Hashtable(), new Hashtable());
            chat.Show();
            EMMessage sent = null;
            chat.SendMessage += m => sent = m;
            Ui.Type(chat, "inputBox", "大家好");
            Ui.Click(chat, "sendButton");
            Assert.Equal(MessageType.GroupMessage, sent.Type);
            // A group message has no single recipient; the group is named only by GroupID.
            Assert.Null(sent.To);
            Assert.Equal("-777", sent.GroupID);
            Assert.Equal("大家好", sent.MsgContent);

            var incoming = new EMMessage(MessageType.GroupMessage, Peer, null, "-777", new Font("SimSun", 9F), Color.Red, "来自网络线程");
            // The message is delivered from a fresh thread, and the test then keeps pumping until
            // the history shows it. This checks that the window itself moves the text onto its UI
            // thread.
            new Thread(() => chat.OnMessageReceived(incoming)).Start();
            Assert.True(Ui.Pump(() => History(chat).Contains("来自网络线程")));
            Assert.Contains("对方", History(chat));
            chat.Close();
        }

        /// <summary>
        /// Finds the copy of this process's own user in MainControl's user list by matching IPs. It
        /// returns null if no entry has that IP.
        /// </summary>
        User MeOnline()
        {
            foreach (User user in m_Fixture.Control.GetUserList())
                if (user.IP == m_Fixture.Me.IP) return user;
            return null;
        }

        /// <summary>
        /// The chat sends through the fixture's MainControl, so whatever it sends to peer leaves
        /// over the network and is received by this same process.
        /// </summary>
        ChatForm ChatWithMyself(User peer, Hashtable adKeywords, Hashtable linkADList)
        {
            var chat = new ChatForm(m_Fixture.Me, peer, new ImageList(), adKeywords, linkADList);
            chat.SendMessage += m_Fixture.Control.SendMessage;
            chat.Show();
            return chat;
        }

        [Fact]
        public void AFolderSentFromAChatArrivesWholeInTheChosenFolderAndIsRecorded()
        {
            // Builds a unique temporary tree holding 资料/报告.txt and 资料/子目录/附件.txt. These are the
            // two files the sender's label must later count.
            string src = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(src, "资料", "子目录"));
            File.WriteAllText(Path.Combine(src, "资料", "报告.txt"), "内容");
            File.WriteAllText(Path.Combine(src, "资料", "子目录", "附件.txt"), "附件内容");
            Directory.CreateDirectory(Path.Combine(Application.StartupPath, "History"));
            FileRecver offer = null;
            // Replies to whatever file offer the control raises, so the test can pass it to a
            // second window.
            m_Fixture.FileOffer = r => offer = r;

            // The sending chat's private FolderBrowserDialog gets its SelectedPath set by
            // reflection. The dialog that sendFolderButton opens is answered by Ui.AnswersDialog
            // and already points at the 资料 folder.
            ChatForm sender = ChatWithMyself(MeOnline(), new Hashtable(), new Hashtable());
            ((FolderBrowserDialog)typeof(ChatForm).GetField("m_FolderDialog", BindingFlags.NonPublic | BindingFlags.Instance)
                .GetValue(sender)).SelectedPath = Path.Combine(src, "资料");
            Assert.True(Ui.AnswersDialog(() => Ui.Tool(sender, "sendFolderButton").PerformClick()));
            Assert.True(Ui.Pump(() => offer != null));

            // A separate private chat acts as the receiving side. It is handed the captured offer,
            // and its label must name the relative path inside the folder.
            ChatForm receiver = Private();
            receiver.OnFileRecieving(offer);
            Assert.Contains(Path.Combine("资料", "报告.txt"), Ui.Find<Label>(receiver, "fileLabel").Text);
            string save = Path.Combine(src, "收到");
            Ui.Type(receiver, "folderBox", save);
            Ui.Click(receiver, "acceptButton");
            // Both sides must finish. The receiver's label starts with "接收完成", and the sender's
            // label reads exactly "2 个文件发送完成。", one for each file in the tree.
            Assert.True(Ui.Pump(() => Ui.Find<Label>(receiver, "fileLabel").Text.StartsWith("接收完成")
                && Ui.Find<Label>(sender, "fileLabel").Text == "2 个文件发送完成。"));
            Assert.Equal("内容", File.ReadAllText(Path.Combine(save, "资料", "报告.txt")));
            Assert.Equal("附件内容", File.ReadAllText(Path.Combine(save, "资料", "子目录", "附件.txt")));

            // The transfer is also written to History/History.xml under the user with this
            // process's IP. The file entry is keyed by the full path the received file was saved
            // to.
            var history = new XmlDocument();
            history.Load(Path.Combine(Application.StartupPath, "History", "History.xml"));
            Assert.NotNull(history.SelectSingleNode(string.Format("//user[@ip='{0}']/date/file[@name='{1}']",
                m_Fixture.Me.IP, Path.Combine(save, "资料", "子目录", "附件.txt"))));
            sender.Close();
            receiver.Close();
        }

        [Fact]
        public void AGroupChatListsItsMembersAndAnInvitationAddsTheGroupAtTheInvitee()
        {
            // A group id made unique by the tick count, so the saved group from one run cannot
            // match another.
            string id = "G" + Environment.TickCount;
            // Broadcasts a TeleAlive for a made-up user that lists the new group id. This makes
            // "组员" the only known member of that group, which the member list must show.
            new SendBC().Send(new TeleAlive(new TeleUser("组员", "10.66.0.7", 1, "", "1", "", ""), new ArrayList { id }).Bytes);
            var group = new GroupInfo("新讨论组", "", id, true);
            // The member list is filled from MainControl's current users through the GetUserList
            // method passed in, not from a fixed list.
            var chat = new ChatForm(m_Fixture.Me, group, new ImageList(), m_Fixture.Control.GetUserList, new Hashtable(), new Hashtable());
            chat.SendMessage += m_Fixture.Control.SendMessage;
            chat.Show();
            ListView members = Ui.Find<ListView>(chat, "memberListView");
            Assert.True(Ui.Pump(() => members.Items.Count == 1 && members.Items[0].Text == "组员"));

            var invite = (ToolStripDropDownButton)Ui.Tool(chat, "inviteButton");
            invite.ShowDropDown();
            ToolStripItem myself = null;
            foreach (ToolStripItem item in invite.DropDownItems)
            {
                // Current members are left out of the invite menu, while this process's own user,
                // who is not a member, is offered.
                Assert.NotEqual("组员", item.Text);
                if (item.Text == m_Fixture.Me.UserName) myself = item;
            }
            invite.HideDropDown();
            // Inviting oneself sends the invitation back to this process. It must raise
            // OnGroupAdded with the same id and save the group under its name through DataManager.
            myself.PerformClick();
            try
            {
                Assert.NotNull(MainControlFixture.WaitFor(m_Fixture.GroupsAdded, (GroupInfo g) => g.GroupID == id));
                Assert.Equal("新讨论组", DataManager.GetGroupInfoByID(id).GroupName);
            }
            finally
            {
                // The saved group is deleted and the chat closed even if an assertion fails, so
                // the shared DataManager data is not left holding this test's group.
                DataManager.DeleteGroupInfo(DataManager.GetGroupInfoByID(id));
                chat.Close();
            }
        }

        [Fact]
        public void ACustomFaceIsAskedForAndShownOnceItArrives()
        {
            // A random eight-character PNG name keeps runs from finding an image left over from an
            // earlier run.
            string face = Guid.NewGuid().ToString("N").Substring(0, 8) + ".png";
            string served = Path.Combine(Application.StartupPath, "ReceivedImages");
            Directory.CreateDirectory(served);
            new Bitmap(8, 8).Save(Path.Combine(served, face), System.Drawing.Imaging.ImageFormat.Png);
            // With the face name set on this process's user, the same process can serve the image
            // it will also ask for.
            m_Fixture.Me.FaceFileName = face;
            try
            {
                User me = MeOnline();
                // A peer that copies the online self but carries the face file name and -1 as its
                // index. Opening a chat with it makes the window request the face over the
                // network.
                var peer = new User(me.UserName, me.IP, -1, "", me.EMVersion, me.RealIP, face);
                ChatForm chat = ChatWithMyself(peer, new Hashtable(), new Hashtable());
                Assert.True(Ui.Pump(() => Ui.Find<PictureBox>(chat, "facePicture").Image != null));
                // The received copy is written to ReceivedImages beside the assembly that holds
                // ImageRecver. It must match the served file byte for byte.
                Assert.Equal(File.ReadAllBytes(Path.Combine(served, face)), File.ReadAllBytes(Path.Combine(
                    Path.GetDirectoryName(typeof(ImageRecver).Assembly.Location), "ReceivedImages", face)));
                chat.Close();
            }
            finally
            {
                // Clears the face name so later tests using the shared user are not affected.
                m_Fixture.Me.FaceFileName = "";
            }
        }

        [Fact]
        public void DetailsShowTheRealNameAndTheirToggleIsSaved()
        {
            GetRealNameFromIP.GetName(Peer.IP);
            // A real name stored for Peer's IP must appear in the details label as "实名：赵六".
            GetRealNameFromIP.SetName(Peer.IP, "赵六");
            // The details flag is saved, so its value depends on earlier runs. The test records it
            // and then expects the opposite after one toggle.
            bool before = DataManager.GetUserDetailFlag();
            ChatForm chat = Private();
            Assert.Contains("实名：赵六", Ui.Find<Label>(chat, "detailLabel").Text);
            Assert.Equal(before, Ui.Find<Panel>(chat, "detailPanel").Visible);
            Ui.Tool(chat, "detailButton").PerformClick();
            Assert.Equal(!before, DataManager.GetUserDetailFlag());
            Assert.Equal(!before, Ui.Find<Panel>(chat, "detailPanel").Visible);
            chat.Close();
        }

        [Fact]
        public void AMessageWithAnAdKeywordIsFollowedByItsLink()
        {
            // The first table maps ad keywords to links added after messages; the second gives the
            // text and link for the link label.
            var chat = new ChatForm(Me, Peer, new ImageList(), new Hashtable { { "鞋子", "http://shop.example/shoes" } },
                new Hashtable { { "今日特价", "http://shop.example/sale" } });
            chat.Show();
            Assert.Equal("今日特价", Ui.Find<LinkLabel>(chat, "linkADLabel").Text);
            chat.OnMessageReceived(new EMMessage(MessageType.P2PMessage, Peer, Me, "", new Font("SimSun", 9F), Color.Black, "新鞋子到了"));
            Ui.Type(chat, "inputBox", "没有广告词");
            Ui.Click(chat, "sendButton");
            string history = History(chat);
            // A received message containing the keyword is followed in the history by an indented
            // "keyword: url" line.
            Assert.Contains("新鞋子到了\n  鞋子: http://shop.example/shoes\n", history);
            // Splitting on the URL and subtracting one counts its occurrences. Exactly one means
            // the sent message without the keyword added no link.
            Assert.Equal(1, history.Split(new[] { "http://shop.example/shoes" }, StringSplitOptions.None).Length - 1);
            chat.Close();
        }
    }
}
