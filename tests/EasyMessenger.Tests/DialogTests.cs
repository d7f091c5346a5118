/*
 * Each test fills in a dialog by control name and reads back its public results. First it checks
 * that bad input shows a message box and keeps the form open. ConfigurationForm, AddGroupForm and
 * LinkForm are shown modeless and watched through their OnFormClosed callbacks. RealNameForm runs
 * modal, so its input is driven from its Shown event.
 */
using System.Windows.Forms;
using EasyMessenger.ClassLib;
using EasyMessenger.GUI;
using Xunit;

namespace EasyMessenger.Tests
{
    /// <summary>The dialogs that MainForm opens give back what was typed.</summary>
    public class DialogTests
    {
        /// <summary>
        /// Five blank 16×16 images, so the face list has an item at index 3 to select.
        /// </summary>
        static ImageList Faces()
        {
            var faces = new ImageList();
            for (int i = 0; i < 5; i++) faces.Images.Add(new System.Drawing.Bitmap(16, 16));
            return faces;
        }

        [Fact]
        public void ConfigurationGivesBackTheChangesAndRefusesWrongInput()
        {
            var me = new User("旧名", "10.1.1.1", 1, "旧签名", "1", "10.1.1.2", "");
            var form = new ConfigurationForm(me, Faces(), new AutoReplyInfo(false, ""), "");
            bool closed = false;
            form.OnFormClosed += () => closed = true;
            form.Show();

            // A blank name and then a non-IP server address must each raise a message box that
            // Ui.AnswersDialog answers. The form must not close in either case.
            Ui.Type(form, "nameBox", " ");
            Assert.True(Ui.AnswersDialog(() => Ui.Click(form, "okButton")));
            Ui.Type(form, "nameBox", "新名");
            Ui.Type(form, "serverBox", "not-an-ip");
            Assert.True(Ui.AnswersDialog(() => Ui.Click(form, "okButton")));
            Assert.False(closed);

            Ui.Type(form, "describeBox", "新签名");
            // Selecting the fourth face must come back as FaceIndex 3.
            Ui.Find<ListView>(form, "faceListView").Items[3].Selected = true;
            Ui.Find<CheckBox>(form, "autoReplyCheck").Checked = true;
            Ui.Type(form, "autoReplyBox", "我不在");
            Ui.Type(form, "serverBox", "10.1.1.9");
            Ui.Click(form, "okButton");

            Assert.True(Ui.Pump(() => closed));
            Assert.Equal(DialogResult.OK, form.DialogResult);
            Assert.True(form.UserInfoChanged);
            Assert.Equal("新名", form.UserInfo.UserName);
            Assert.Equal("新签名", form.UserInfo.UserDiscribe);
            Assert.Equal(3, form.UserInfo.FaceIndex);
            // Only the fields the dialog edits change; the IP and RealIP passed in come back as
            // they were.
            Assert.Equal("10.1.1.1", form.UserInfo.IP);
            Assert.Equal("10.1.1.2", form.UserInfo.RealIP);
            Assert.True(form.AutoReplyChanged);
            Assert.True(form.AutoReply.AutoReplyFlag);
            Assert.Equal("我不在", form.AutoReply.AutoReplyMsg);
            // Each part reports its own changed flag, so a caller can apply only what was edited.
            Assert.True(form.UDPServerChanged);
            Assert.Equal("10.1.1.9", form.UDPServer);
        }

        [Fact]
        public void GroupLinkAndRealNameDialogsGiveBackWhatWasTyped()
        {
            var group = new AddGroupForm();
            bool closed = false;
            group.OnFormClosed += () => closed = true;
            group.Show();
            // OK with both boxes empty is refused with a message box before any text is entered.
            Assert.True(Ui.AnswersDialog(() => Ui.Click(group, "okButton")));
            Ui.Type(group, "nameBox", "讨论组");
            Ui.Type(group, "describeBox", "描述");
            Ui.Click(group, "okButton");
            Assert.True(Ui.Pump(() => closed));
            Assert.Equal(DialogResult.OK, group.DialogResult);
            Assert.Equal("讨论组", group.GroupName);
            Assert.Equal("描述", group.GroupDescribe);

            var link = new LinkForm();
            closed = false;
            link.OnFormClosed += () => closed = true;
            link.Show();
            Ui.Type(link, "textBox", "首页");
            // Clearing the prefilled address makes LinkForm refuse OK even though the name is set.
            Ui.Type(link, "urlBox", "");
            Assert.True(Ui.AnswersDialog(() => Ui.Click(link, "okButton")));
            Ui.Type(link, "urlBox", "http://a.example/");
            Ui.Click(link, "okButton");
            Assert.True(Ui.Pump(() => closed));
            Assert.Equal(DialogResult.OK, link.DialogResult);
            Assert.Equal("首页", link.LinkText);
            Assert.Equal("http://a.example/", link.LinkURL);

            var realName = new RealNameForm("张三");
            Assert.Equal("张三", Ui.Find<TextBox>(realName, "nameBox").Text);
            // ShowDialog blocks until the form closes, so typing and clicking are done from Shown
            // while the modal loop runs. Setting DialogResult in OK is what ends that loop.
            realName.Shown += delegate
            {
                Ui.Type(realName, "nameBox", "李四");
                Ui.Click(realName, "okButton");
            };
            Assert.Equal(DialogResult.OK, realName.ShowDialog());
            Assert.Equal("李四", realName.m_UserName);
        }
    }
}
