using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using EasyMessenger.ClassLib;
using EasyMessenger.GUI;
using Xunit;

namespace EasyMessenger.Tests
{
    public class MainFormTests
    {
        [Fact]
        public void StockPanelSavesItsIntervalAndShowsWhenThePortalCannotBeReached()
        {
            var form = new Form();
            var panel = new StockPanel();
            form.Controls.Add(panel);
            form.Show();
            ListView quotes = Ui.Find<ListView>(panel, "quoteListView");
            Assert.True(Ui.Pump(() => quotes.Items.Count == 1 && quotes.Items[0].Text == "无法获取行情"));
            var freq = Ui.Find<ComboBox>(panel, "freqComboBox");
            freq.SelectedIndex = (freq.SelectedIndex + 2) % 4;
            Assert.Equal(freq.SelectedIndex, DataManager.GetStockRefreshFreqIndex());
            form.Close();
        }

        /// <summary>
        /// MainForm starts its own MainControl, so it runs in a process and a network namespace of
        /// its own (MainFormProcess.Main below).
        /// </summary>
        [Fact]
        public void MainFormLoadsItsResourcesAndListsItsOwnUser()
        {
            var start = new ProcessStartInfo("unshare", "-n sh -c \"ip link set lo up && ip link set lo multicast on && " +
                "ip route add 224.0.0.0/4 dev lo src 127.0.0.1 && exec mono '" + new Uri(typeof(MainFormTests).Assembly.CodeBase).LocalPath + "'\"");
            start.UseShellExecute = false;
            start.RedirectStandardError = true;
            Process process = Process.Start(start);
            string errors = process.StandardError.ReadToEnd();
            Assert.True(process.WaitForExit(60000));
            Assert.True(process.ExitCode == 0, errors);
        }
    }

    static class MainFormProcess
    {
        /// <summary>
        /// Creates MainForm as Program does; exits 0 once its resources are loaded and its own
        /// user is listed, 1 after 30 s.
        /// </summary>
        [STAThread]
        static int Main()
        {
            var form = new MainForm();
            Func<string, object> field = name => typeof(MainForm)
                .GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
            var clock = Stopwatch.StartNew();
            var timer = new Timer { Interval = 200 };
            timer.Tick += delegate
            {
                bool resources = ((ImageList)field("userFaceList")).Images.Count == 241
                    && ((NotifyIcon)field("notifyIcon")).Icon != null;
                foreach (ListViewItem item in ((ListView)field("userListView")).Items)
                    if (resources && ((User)item.Tag).IP == DataManager.GetUserInfo().IP)
                        Environment.Exit(0);
                if (clock.ElapsedMilliseconds > 30000)
                    Environment.Exit(1);
            };
            timer.Start();
            Application.Run(form);
            return 1;
        }
    }
}
