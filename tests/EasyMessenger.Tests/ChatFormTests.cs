using System;
using System.Collections;
using System.Drawing;
using System.IO;
using System.Threading;
using System.Windows.Forms;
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
        static readonly User Me = new User("我", "10.2.0.1", 1, "", "1", "10.2.0.1", "");
        static readonly User Peer = new User("对方", "10.2.0.2", 2, "签名", "1", "10.2.0.2", "");

        public ChatFormTests(MainControlFixture fixture)
        {
            m_Fixture = fixture;
        }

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
            chat.SendMessage += m => sent = m;
            Ui.Type(chat, "inputBox", "你好");
            Ui.Click(chat, "sendButton");
            Assert.Equal(MessageType.P2PMessage, sent.Type);
            Assert.Same(Me, sent.From);
            Assert.Same(Peer, sent.To);
            Assert.Equal("你好", sent.MsgContent);
            Assert.Contains("你好", History(chat));
            Assert.Equal("", Ui.Find<TextBox>(chat, "inputBox").Text);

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
            Assert.Null(sent.To);
            Assert.Equal("-777", sent.GroupID);
            Assert.Equal("大家好", sent.MsgContent);

            var incoming = new EMMessage(MessageType.GroupMessage, Peer, null, "-777", new Font("SimSun", 9F), Color.Red, "来自网络线程");
            new Thread(() => chat.OnMessageReceived(incoming)).Start();
            Assert.True(Ui.Pump(() => History(chat).Contains("来自网络线程")));
            Assert.Contains("对方", History(chat));
            chat.Close();
        }

        [Fact]
        public void AnAcceptedOfferIsReceivedIntoTheChosenFolder()
        {
            string src = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(src);
            File.WriteAllText(Path.Combine(src, "报告.txt"), "内容");
            FileRecver offer = null;
            m_Fixture.FileOffer = r => offer = r;
            var peer = new User("发送者", "127.0.0.1", 1, "", "1", "127.0.0.1", "");
            new FileSender(peer, peer, src, new[] { Path.Combine(src, "报告.txt") }, 6).Start();
            Assert.True(Ui.Pump(() => offer != null));

            ChatForm chat = Private();
            chat.OnFileRecieving(offer);
            Assert.Contains("报告.txt", Ui.Find<Label>(chat, "fileLabel").Text);
            string save = Path.Combine(src, "收到");
            Ui.Type(chat, "folderBox", save);
            Ui.Click(chat, "acceptButton");
            Assert.True(Ui.Pump(() => Ui.Find<Label>(chat, "fileLabel").Text.StartsWith("接收完成")));
            Assert.Equal("内容", File.ReadAllText(Path.Combine(save, "报告.txt")));
            chat.Close();
        }
    }
}
