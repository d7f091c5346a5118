/*
 * Drives the running MainControl held by the shared MainControlFixture. It feeds it packets in
 * three ways: messages it sends to itself, packets from made-up peers sent with SendBC, and raw
 * bytes written to its TCP ports or to the server ports. Results are read from the lists the
 * fixture records (Messages, Logins, Logoffs, SendFailures, GroupsAdded) through
 * MainControlFixture.WaitFor. Message texts carry a Guid or tick count, so a match in the shared
 * list cannot come from another test. Tests that change shared settings (auto reply, groups, the
 * UDP server) put them back in finally, because later tests in the "MainControl" collection run
 * against the same control.
 */
using System;
using System.Drawing;
using System.IO;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using EasyMessenger.ClassLib;
using Xunit;

namespace EasyMessenger.Tests
{
    /// <summary>The started MainControl against packets from itself and from made-up peers.</summary>
    [Collection("MainControl")]
    public class MainControlTests
    {
        /// <summary>
        /// Given by xUnit for the "MainControl" collection, so the control and its recorded lists
        /// outlive each test.
        /// </summary>
        readonly MainControlFixture m_Fixture;
        static readonly Font MsgFont = new Font("SimSun", 9F);

        public MainControlTests(MainControlFixture fixture)
        {
            m_Fixture = fixture;
        }

        /// <summary>
        /// A made-up peer with a fixed name, checked at the receiving end in the group test, and no
        /// real IP.
        /// </summary>
        static TeleUser Stranger(string ip)
        {
            return new TeleUser("陌生人", ip, 2, "", ConstData.EMVersion, "", "");
        }

        /// <summary>
        /// Finds the control's own entry by the fixture's IP, or null if the control has not listed
        /// itself yet.
        /// </summary>
        User MeOnline()
        {
            foreach (User user in m_Fixture.Control.GetUserList())
                if (user.IP == m_Fixture.Me.IP) return user;
            return null;
        }

        /// <summary>
        /// Waits for the first recorded message whose content equals the text exactly, so texts
        /// must be unique per test.
        /// </summary>
        EMMessage Received(string text)
        {
            return MainControlFixture.WaitFor(m_Fixture.Messages, (EMMessage m) => m.MsgContent == text);
        }

        [Fact]
        public void APrivateMessageToMyselfArrivesAndIsAnsweredWhenAutoReplyIsOn()
        {
            User me = MeOnline();
            Assert.NotNull(me);
            string text = "私聊 " + Guid.NewGuid();
            // With auto reply on, the incoming private message must be answered with an
            // AutoReplyMessage carrying this text, checked below.
            m_Fixture.Control.SetAutoReply(new AutoReplyInfo(true, "我不在 " + text));
            try
            {
                // Sender and receiver are both this user, so the message goes out over the network
                // and comes back into the same control.
                m_Fixture.Control.SendMessage(new EMMessage(MessageType.P2PMessage, me, me, String.Empty, MsgFont, Color.Green, text));
                EMMessage got = Received(text);
                Assert.Equal(MessageType.P2PMessage, got.Type);
                Assert.Equal(me.IP, got.From.IP);
                // Colours are compared by ARGB because Color equality also compares the name, and
                // a decoded colour is not a named one.
                Assert.Equal(Color.Green.ToArgb(), got.FontColor.ToArgb());
                Assert.Equal(MessageType.AutoReplyMessage, Received("我不在 " + text).Type);
            }
            finally
            {
                // Turned off here so no later test receives extra auto replies.
                m_Fixture.Control.SetAutoReply(new AutoReplyInfo(false, String.Empty));
            }

            // A private message that a slow network delivers in two pieces is read whole.
            string slow = "分两段 " + Guid.NewGuid();
            byte[] packet = new TeleP2PMsg(new TeleUser(me), new TeleUser(me), new TeleMessage(MsgFont, Color.Green, slow)).Bytes;
            var peer = new TcpClient("127.0.0.1", ConstData.P2PMsgPort);
            // Only the first 400 bytes are sent, then the test pauses 300 ms. The receiver
            // therefore gets the packet in separate reads and passes only if it keeps reading
            // until the packet is whole.
            peer.GetStream().Write(packet, 0, 400);
            Thread.Sleep(300);
            peer.GetStream().Write(packet, 400, packet.Length - 400);
            peer.Close();
            Assert.NotNull(Received(slow));
        }

        [Fact]
        public void AnOfflineUserCannotBeWrittenToAndAnUnreachableOneIsReported()
        {
            // No login for this address is ever sent, so the control does not list this user as
            // online.
            User offline = new User("离线", "10.66.0.1", 1, "", "");
            var e = Assert.Throws<Exception>(() => m_Fixture.Control.SendMessage(
                new EMMessage(MessageType.P2PMessage, m_Fixture.Me, offline, String.Empty, MsgFont, Color.Black, "x")));
            // The exact exception text is compared, so rewording it breaks this test.
            Assert.Equal("对不起,该用户目前不在线!", e.Message);

            // Online, but its address has no route here: the failure is reported, and the message
            // after it still goes out.
            var send = new SendBC();
            TeleUser far = new TeleUser("不可达", "10.66.0.5", 2, "", ConstData.EMVersion, "10.66.0.5", "");
            // The broadcast login makes the control list a user whose address has no route from
            // here.
            send.Send(new TeleLogin(far).Bytes);
            User unreachable = MainControlFixture.WaitFor(m_Fixture.Logins, (User u) => u.IP == "10.66.0.5");
            Assert.NotNull(unreachable);
            string lost = "发不出 " + Guid.NewGuid(), next = "接着发 " + Guid.NewGuid();
            m_Fixture.Control.SendMessage(new EMMessage(MessageType.P2PMessage, m_Fixture.Me, unreachable, String.Empty, MsgFont, Color.Black, lost));
            // Sent straight after the failing send, to show a failure on one connection does not
            // hold up the next message.
            m_Fixture.Control.SendMessage(new EMMessage(MessageType.P2PMessage, m_Fixture.Me, MeOnline(), String.Empty, MsgFont, Color.Black, next));
            Assert.NotNull(MainControlFixture.WaitFor(m_Fixture.SendFailures, (EMMessage m) => m.MsgContent == lost));
            Assert.NotNull(Received(next));
            // Logs the made-up user off so it does not stay in the shared user list.
            send.Send(new TeleLogoff(far).Bytes);
        }

        [Fact]
        public void AGroupMessageIsDeliveredOnlyForAJoinedGroup()
        {
            // The tick count keeps ids new on each run, and the J and N prefixes keep the two ids
            // apart within one tick.
            string joined = "J" + Environment.TickCount, notJoined = "N" + Environment.TickCount;
            DataManager.SetGroupInfo(new GroupInfo("已加入", "", joined, true));
            DataManager.SetGroupInfo(new GroupInfo("未加入", "", notJoined, false));
            try
            {
                var send = new SendBC();
                // The message for the group that is not joined goes first, and the later check
                // must find it absent.
                send.Send(new TeleGroupMsg(Stranger("10.66.0.2"), notJoined, new TeleMessage(MsgFont, Color.Blue, "不该收到 " + notJoined)).Bytes);
                send.Send(new TeleGroupMsg(Stranger("10.66.0.2"), joined, new TeleMessage(MsgFont, Color.Blue, "组消息 " + joined)).Bytes);
                EMMessage got = Received("组消息 " + joined);
                Assert.Equal(joined, got.GroupID);
                Assert.Equal("陌生人", got.From.UserName);
                // One extra second gives a wrongly delivered message time to arrive. The lock is
                // needed because fixture threads add to Messages while it is read.
                System.Threading.Thread.Sleep(1000);
                lock (m_Fixture.Messages.SyncRoot)
                    foreach (EMMessage m in m_Fixture.Messages)
                        Assert.NotEqual(notJoined, m.GroupID);
            }
            finally
            {
                DataManager.DeleteGroupInfo(DataManager.GetGroupInfoByID(joined));
                DataManager.DeleteGroupInfo(DataManager.GetGroupInfoByID(notJoined));
            }
        }

        [Fact]
        public void AnAddGroupPacketForMeAddsTheGroup()
        {
            string id = "A" + Environment.TickCount;
            var info = new TeleGroupInfo(new GroupInfo("邀请组", "受邀", id, false));
            // The group is sent with its join flag false, yet it must be stored as joined (checked
            // below).
            new SendBC().Send(new TeleAddGroup(Stranger("10.66.0.3"), new TeleUser(m_Fixture.Me), info).Bytes);
            try
            {
                Assert.NotNull(MainControlFixture.WaitFor(m_Fixture.GroupsAdded, (GroupInfo g) => g.GroupID == id));
                GroupInfo stored = DataManager.GetGroupInfoByID(id);
                Assert.Equal("邀请组", stored.GroupName);
                Assert.True(stored.GroupJoinFlag);
            }
            finally
            {
                DataManager.DeleteGroupInfo(DataManager.GetGroupInfoByID(id));
            }
        }

        [Fact]
        public void AUserLogsInAndOff()
        {
            var send = new SendBC();
            send.Send(new TeleLogin(Stranger("10.66.0.4")).Bytes);
            Assert.NotNull(MainControlFixture.WaitFor(m_Fixture.Logins, (User u) => u.IP == "10.66.0.4"));
            send.Send(new TeleLogoff(Stranger("10.66.0.4")).Bytes);
            Assert.NotNull(MainControlFixture.WaitFor(m_Fixture.Logoffs, (User u) => u.IP == "10.66.0.4"));
            // After logoff no entry with that address may remain in the user list.
            foreach (User user in m_Fixture.Control.GetUserList())
                Assert.NotEqual("10.66.0.4", user.IP);
        }

        /// <summary>
        /// This test plays a program on a network that the MainControl's multicast does not
        /// reach: it only talks to the message server (the stand-in), as such a program does.
        /// </summary>
        [Fact]
        public void AGroupMessageReachesAProgramWithoutMulticastThroughTheServer()
        {
            var remote = new TcpClient("127.0.0.1", ConstData.ServerRecvPort);
            // Writing exactly one user-info record first is how the connection registers as a
            // remote program with the server.
            remote.GetStream().Write(Stranger("10.88.0.1").InfoBytes, 0, TeleUser.UserInfoLength);
            // Bounds each blocking Read below, so a message that never arrives cannot hang the
            // test forever.
            remote.ReceiveTimeout = 20000;
            // Gives the server time to register the remote program before the group message is
            // sent.
            Thread.Sleep(500);
            string text = "经服务器 " + Guid.NewGuid();
            // A group message with no receiver, addressed to the built-in group id, so it must
            // reach the registered program through the server.
            m_Fixture.Control.SendMessage(new EMMessage(MessageType.GroupMessage, m_Fixture.Me, null, "0123456789", MsgFont, Color.Black, text));
            var received = new MemoryStream();
            var buffer = new byte[65535];
            Assert.True(MainControlFixture.WaitFor(() =>
            {
                // Reads are added up, and the whole stream is decoded each time, because the
                // relayed message can arrive in pieces.
                received.Write(buffer, 0, remote.GetStream().Read(buffer, 0, buffer.Length));
                return Encoding.UTF8.GetString(received.ToArray()).Contains(text);
            }));
            remote.Close();
        }

        [Fact]
        public void ASystemMessageThroughTheServerChangesTheServerAndOneFromElsewhereDoesNot()
        {
            string before = DataManager.GetUDPServer();
            try
            {
                // Sent straight to this program from another address than the server's: ignored.
                var stranger = new TcpClient(new System.Net.IPEndPoint(System.Net.IPAddress.Parse("127.0.0.2"), 0));
                stranger.Connect("127.0.0.1", ConstData.P2PMsgPort);
                byte[] forged = new TeleSystemMsg(new TeleMessage(MsgFont, Color.Black, "change_server_ip 10.66.0.98")).Bytes;
                stranger.GetStream().Write(forged, 0, forged.Length);
                stranger.Close();
                // Gives the control time to act on the forged command before checking that the
                // server is unchanged.
                Thread.Sleep(1000);
                Assert.Equal(before, DataManager.GetUDPServer());

                // The same kind of command sent through the server's message port must be applied.
                var sender = new TcpClient("127.0.0.1", ConstData.ServerMsgPort);
                byte[] packet = new TeleSystemMsg(new TeleMessage(MsgFont, Color.Black, "change_server_ip 10.66.0.99")).Bytes;
                sender.GetStream().Write(packet, 0, packet.Length);
                sender.Close();
                Assert.True(MainControlFixture.WaitFor(() => DataManager.GetUDPServer() == "10.66.0.99"));
            }
            finally
            {
                // Restores the server address read at the start.
                DataManager.SetUDPServer(before);
            }
        }
    }
}
