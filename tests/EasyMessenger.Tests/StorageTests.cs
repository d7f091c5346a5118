/*
 * Checks what the program stores through DataManager, IniFile, GetRealNameFromIP and
 * HistoryXmlHandler. DataManager caches its user info, group list and link list behind private
 * static flags. Reread clears a flag by reflection, so the next call reads the file again, which
 * proves a value was written and not only cached. Tests restore or delete what they add, because
 * the files are shared with the other tests and the program.
 */
using System;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using System.Xml;
using EasyMessenger.ClassLib;
using Xunit;

namespace EasyMessenger.Tests
{
    /// <summary>What the program stores: settings through IniFile, real names, file history.</summary>
    public class StorageTests
    {
        /// <summary>
        /// Writes through this file show up in DataManager after Reread, so it is the file
        /// DataManager keeps its settings in.
        /// </summary>
        static readonly IniFile Ini = new IniFile(Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "EasyMessenger.ini"));

        /// <summary>Drops DataManager's cache, so that the next read comes from the file.</summary>
        static void Reread(string flag)
        {
            // The flag name must match the private static field exactly, or GetField returns null
            // and this line throws.
            typeof(DataManager).GetField(flag, BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, false);
        }

        [Fact]
        public void UserInfoIsKeptAndAnEmptyNameIsAFirstRun()
        {
            User before = DataManager.GetUserInfo();
            try
            {
                // The current IP is kept, since the IP read back must be the one the test started
                // with.
                DataManager.SetUserInfo(new User("测试用户", before.IP, 3, "我的签名", "me.png"));
                // A face index of 255 written straight to the file must read back as -1.
                Ini.WriteValue("UserInfo", "FaceIndex", 255);
                Reread("m_UserInfoGot");
                User read = DataManager.GetUserInfo();
                Assert.Equal("测试用户", read.UserName);
                Assert.Equal("我的签名", read.UserDiscribe);
                Assert.Equal("me.png", read.FaceFileName);
                Assert.Equal(-1, read.FaceIndex);
                Assert.Equal(before.IP, read.IP);

                // An empty stored name reads back as a default name and marks the run as a first
                // run.
                Ini.WriteValue("UserInfo", "UserName", "");
                Reread("m_UserInfoGot");
                Assert.Equal("我是新来的!", DataManager.GetUserInfo().UserName);
                Assert.True(DataManager.IsFirstRun);
            }
            finally
            {
                // Restores the user info read at the start, including the name that the test
                // emptied.
                DataManager.SetUserInfo(before);
            }
        }

        [Fact]
        public void GroupsAreAddedUpdatedAndDeletedAfterTheBuiltInGroup()
        {
            // The built-in group with id "0123456789" is always first in the list.
            Assert.Equal("0123456789", ((GroupInfo)DataManager.GetGroupList()[0]).GroupID);
            string id = Guid.NewGuid().ToString("N").Substring(0, 12);
            DataManager.SetGroupInfo(new GroupInfo("新组", "描述", id, false));
            // Setting the same id again must update the group in place, not add a second one.
            DataManager.SetGroupInfo(new GroupInfo("改名", "新描述", id, true));
            Reread("m_GroupListGot");
            GroupInfo read = DataManager.GetGroupInfoByID(id);
            Assert.Equal("改名", read.GroupName);
            Assert.Equal("新描述", read.GroupDescribe);
            Assert.True(read.GroupJoinFlag);
            // Lookup by name returns the same object as lookup by id, as both search the same
            // cached list.
            Assert.Same(read, DataManager.GetGroupInfoByName("改名"));

            DataManager.DeleteGroupInfo(read);
            Reread("m_GroupListGot");
            Assert.Null(DataManager.GetGroupInfoByID(id));
            // Deleting an added group leaves the built-in group first.
            Assert.Equal("0123456789", ((GroupInfo)DataManager.GetGroupList()[0]).GroupID);
        }

        [Fact]
        public void LinksAreKeptAndARepeatedTextIsRefused()
        {
            string text = "链接" + Guid.NewGuid().ToString("N");
            DataManager.AddUrl(text, "http://a.example/");
            // A second link with the same text throws, and the first link is kept (checked below).
            Assert.Throws<Exception>(() => DataManager.AddUrl(text, "http://b.example/"));
            Reread("m_UrlListGot");
            URLInfo saved = null;
            foreach (URLInfo info in DataManager.GetUrlList())
                if (info.URLText == text) saved = info;
            Assert.Equal("http://a.example/", saved.URLLink);

            DataManager.DeleteUrl(saved);
            Reread("m_UrlListGot");
            foreach (URLInfo info in DataManager.GetUrlList())
                Assert.NotEqual(text, info.URLText);
        }

        [Fact]
        public void RealNameIsKeptForAnIP()
        {
            Assert.Equal(string.Empty, GetRealNameFromIP.GetName("10.200.0.1"));
            GetRealNameFromIP.SetName("10.200.0.1", "王五");
            Assert.Equal("王五", GetRealNameFromIP.GetName("10.200.0.1"));
            // Each name is stored as an "ip,name" line in IPList.txt beside the program.
            Assert.Contains("10.200.0.1,王五", File.ReadAllLines(Path.Combine(Application.StartupPath, "IPList.txt")));

            // A name stored first thing after a start keeps the names stored before.
            FieldInfo table = typeof(GetRealNameFromIP).GetField("ipNameHt", BindingFlags.NonPublic | BindingFlags.Static);
            // Clearing the table mimics a fresh start. SetName must load the file before adding,
            // or rewriting it would lose the name stored just before.
            table.SetValue(null, null);
            GetRealNameFromIP.SetName("10.200.0.2", "赵六");
            // Cleared again so both names below are read from the file, not from memory.
            table.SetValue(null, null);
            Assert.Equal("王五", GetRealNameFromIP.GetName("10.200.0.1"));
            Assert.Equal("赵六", GetRealNameFromIP.GetName("10.200.0.2"));
        }

        [Fact]
        public void HistoryFilesARecordUnderItsUserAndDay()
        {
            string dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(dir, "History"));
            // The handler writes History.xml inside the History folder of the given directory.
            var history = new HistoryXmlHandler(dir);
            history.AddFile("10.0.0.5", "老名字", "2026-12-01", "10:00:00", "a.txt");
            history.AddFile("10.0.0.5", "新名字", "2026-12-01", "11:00:00", "b.txt");
            history.AddFile("10.0.0.5", "新名字", "2026-12-02", "09:00:00", "c.txt");

            var doc = new XmlDocument();
            doc.Load(Path.Combine(dir, "History", "History.xml"));
            XmlNodeList users = doc.SelectNodes("/root/userlist/user");
            // All three calls share one IP and give one user element. Its id attribute holds the
            // name from the latest call.
            Assert.Equal(1, users.Count);
            Assert.Equal("新名字", users[0].Attributes["id"].Value);
            // Two files on one day go under one date element.
            Assert.Equal(2, users[0].SelectNodes("date[@day='2026-12-01']/file").Count);
            Assert.Equal("c.txt", users[0].SelectSingleNode("date[@day='2026-12-02']/file/@name").Value);
        }
    }
}
