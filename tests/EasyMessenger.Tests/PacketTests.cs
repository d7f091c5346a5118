/*
 * Round-trips each packet type. Each packet is built from its fields, and its Bytes are passed to
 * the byte-array constructor; the fields read back are then compared with AssertUser and
 * AssertMsg. From and To differ in every field, so a swapped or shifted field fails. To also
 * covers a negative face index and empty strings. The last tests cover fixed-width truncation,
 * trailing bytes, packets cut short, and how the font is decoded.
 */
using System;
using System.Collections;
using System.Drawing;
using EasyMessenger.ClassLib;
using Xunit;

namespace EasyMessenger.Tests
{
    /// <summary>Each packet, encoded to bytes and decoded, gives back what its handler reads.</summary>
    public class PacketTests
    {
        /// <summary>
        /// Every field is set and distinct from To's, so a mix-up between the two users shows up.
        /// </summary>
        static readonly TeleUser From = new TeleUser("张三", "10.0.0.1", 5, "签名", ConstData.EMVersion, "10.0.0.9", "face.png");
        /// <summary>
        /// A face index of -1 and empty strings check that negative and empty values survive
        /// encoding.
        /// </summary>
        static readonly TeleUser To = new TeleUser("李四", "10.0.0.2", -1, "", ConstData.EMVersion, "", "");
        static readonly TeleMessage Msg = new TeleMessage(new Font("SimSun", 12F), Color.Red, "你好, world");

        static void AssertUser(TeleUser expected, TeleUser actual)
        {
            Assert.Equal(expected.UserName, actual.UserName);
            Assert.Equal(expected.IP, actual.IP);
            Assert.Equal(expected.RealIP, actual.RealIP);
            Assert.Equal(expected.FaceIndex, actual.FaceIndex);
            Assert.Equal(expected.EMVersion, actual.EMVersion);
            Assert.Equal(expected.UserDiscribe, actual.UserDiscribe);
            Assert.Equal(expected.FaceFileName, actual.FaceFileName);
        }

        /// <summary>
        /// Checks against the shared Msg: content, font size and colour by ARGB value, since a
        /// decoded colour lacks the known-colour name.
        /// </summary>
        static void AssertMsg(TeleMessage actual)
        {
            Assert.Equal("你好, world", actual.MsgContent);
            Assert.Equal(12F, actual.MsgFont.Size);
            Assert.Equal(Color.Red.ToArgb(), actual.FontColor.ToArgb());
        }

        [Fact]
        public void PrivateAutoReplyAndFaceRequestCarryBothUsers()
        {
            // The inner packet is encoded to Bytes, and the outer one decodes those bytes.
            var p2p = new TeleP2PMsg(new TeleP2PMsg(From, To, Msg).Bytes);
            Assert.Equal((byte)TeleFunctionType.P2PMessage, p2p.TeleType);
            AssertUser(From, p2p.From);
            AssertUser(To, p2p.To);
            AssertMsg(p2p.Msg);

            var auto = new TeleAutoReplyMsg(new TeleAutoReplyMsg(From, To, Msg).Bytes);
            Assert.Equal((byte)TeleFunctionType.AutoReplyMessage, auto.TeleType);
            AssertUser(From, auto.From);
            AssertUser(To, auto.To);
            AssertMsg(auto.Msg);

            var face = new TeleFaceRequestMsg(new TeleFaceRequestMsg(From, To).Bytes);
            Assert.Equal((byte)TeleFunctionType.FaceFileRequest, face.TeleType);
            AssertUser(From, face.From);
            AssertUser(To, face.To);
        }

        [Fact]
        public void GroupMessageAndSystemMessage()
        {
            // A negative group id, carried as text, must come back unchanged.
            var group = new TeleGroupMsg(new TeleGroupMsg(From, "-12345", Msg).Bytes);
            Assert.Equal((byte)TeleFunctionType.GroupMessage, group.TeleType);
            AssertUser(From, group.From);
            Assert.Equal("-12345", group.GroupID);
            AssertMsg(group.Msg);

            var system = new TeleSystemMsg(new TeleSystemMsg(Msg).Bytes);
            Assert.Equal((byte)TeleFunctionType.SystemMessage, system.TeleType);
            AssertMsg(system.Msg);
        }

        [Fact]
        public void AddGroupCarriesTheGroup()
        {
            var info = new GroupInfo("讨论组", "说明", "987654", false);
            var add = new TeleAddGroup(new TeleAddGroup(From, To, new TeleGroupInfo(info)).Bytes);
            Assert.Equal((byte)TeleFunctionType.AddGroup, add.TeleType);
            AssertUser(From, add.From);
            AssertUser(To, add.To);
            Assert.Equal("讨论组", add.Group.GroupName);
            Assert.Equal("说明", add.Group.GroupDescribe);
            Assert.Equal("987654", add.Group.GroupID);
        }

        [Fact]
        public void AliveLoginAndLogoffCarryTheUser()
        {
            // Two group ids: the built-in one and a negative one. The list must come back in
            // order.
            var alive = new TeleAlive(new TeleAlive(From, new ArrayList { "0123456789", "-42" }).Bytes);
            Assert.Equal((byte)TeleFunctionType.Alive, alive.TeleType);
            AssertUser(From, alive.UserInfo);
            Assert.Equal(new ArrayList { "0123456789", "-42" }, alive.GroupIDList);

            var login = new TeleLogin(new TeleLogin(From).Bytes);
            Assert.Equal((byte)TeleFunctionType.Login, login.TeleType);
            AssertUser(From, login.UserInfo);

            var logoff = new TeleLogoff(new TeleLogoff(To).Bytes);
            Assert.Equal((byte)TeleFunctionType.Logoff, logoff.TeleType);
            AssertUser(To, logoff.UserInfo);
        }

        [Fact]
        public void FieldsAreCutToTheirWidthAndAPartialGroupSlotIsIgnored()
        {
            // A 70-character name. The encoded record keeps its fixed length, and the name is read
            // back as its first 64 characters.
            var user = new TeleUser(new string('a', 70), "1.2.3.4", 1, "", "", "", "");
            Assert.Equal(TeleUser.UserInfoLength, user.InfoBytes.Length);
            Assert.Equal(new string('a', 64), new TeleUser(user.InfoBytes).UserName);

            // A 23-character group id is kept as its first 20 characters.
            byte[] bytes = new TeleAlive(user, new ArrayList { "12345678901234567890xyz" }).Bytes;
            // Five extra zero bytes are fewer than a group slot, so they must not add a second id.
            byte[] longer = new byte[bytes.Length + 5];
            bytes.CopyTo(longer, 0);
            Assert.Equal(new ArrayList { "12345678901234567890" }, new TeleAlive(longer).GroupIDList);

            // A packet cut short (a relay read in pieces) reads as zeros past its end.
            byte[] cut = new byte[300];
            // Only the first 300 bytes are kept. The empty results show that both the group id and
            // the content lie past that point.
            Array.Copy(new TeleGroupMsg(From, "-1", Msg).Bytes, cut, cut.Length);
            var group = new TeleGroupMsg(cut);
            Assert.Equal("", group.GroupID);
            Assert.Equal("", group.Msg.MsgContent);
        }

        [Fact]
        public void TheFontFamilyIsKeptAndAnUnreadableFontSizeFallsBackToTheDefault()
        {
            // A font family other than the default one, to show the name is encoded and not
            // replaced.
            var serif = new Font(FontFamily.GenericSerif, 12F);
            Assert.Equal(serif.Name, new TeleMessage(new TeleMessage(serif, Color.Red, "x").InfoBytes).MsgFont.Name);

            // Cloned so the shared Msg is not changed, whatever InfoBytes returns.
            byte[] bytes = (byte[])Msg.InfoBytes.Clone();
            // Bytes 60 to 69 are overwritten. The assertions show this garbles the font size but
            // leaves the content readable.
            for (int i = 60; i < 70; i++) bytes[i] = (byte)'x';
            var msg = new TeleMessage(bytes);
            Assert.Equal(SystemFonts.DefaultFont.Size, msg.MsgFont.Size);
            Assert.Equal("你好, world", msg.MsgContent);
        }
    }
}
