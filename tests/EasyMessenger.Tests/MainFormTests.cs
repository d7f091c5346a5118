using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;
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
        /// its own (MainFormProcess.Main below). It reports on its standard output; Mono can stall
        /// for good in Environment.Exit, so it is killed once it has reported or after 60 s.
        /// </summary>
        [Fact]
        public void MainFormLoadsItsResourcesAndListsItsOwnUser()
        {
            var start = new ProcessStartInfo("unshare", "-n sh -c \"ip link set lo up && ip link set lo multicast on && " +
                "ip route add 224.0.0.0/4 dev lo src 127.0.0.1 && exec mono '" + new Uri(typeof(MainFormTests).Assembly.CodeBase).LocalPath + "'\"");
            start.UseShellExecute = false;
            start.RedirectStandardOutput = true;
            start.RedirectStandardError = true;
            Process process = Process.Start(start);
            var errors = new StringBuilder();
            process.ErrorDataReceived += (sender, e) => { lock (errors) errors.AppendLine(e.Data); };
            process.BeginErrorReadLine();
            Task<string> report = process.StandardOutput.ReadLineAsync();
            bool reported = report.Wait(60000);
            try { process.Kill(); }
            catch (InvalidOperationException) { }
            lock (errors)
                Assert.True(reported && report.Result == MainFormProcess.Loaded,
                    (reported ? report.Result : "no report in 60 s") + "\n" + errors);
        }
    }

    static class MainFormProcess
    {
        public const string Loaded = "MainForm loaded its resources and listed its own user";

        /// <summary>
        /// Creates MainForm as Program does; writes Loaded on its standard output and exits 0 once
        /// its resources are loaded and its own user is listed, or writes what it lacks and exits 1
        /// after 30 s.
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
                bool listed = false;
                foreach (ListViewItem item in ((ListView)field("userListView")).Items)
                    listed |= ((User)item.Tag).IP == DataManager.GetUserInfo().IP;
                if (resources && listed)
                    Exit(Loaded, 0);
                else if (clock.ElapsedMilliseconds > 30000)
                    Exit(resources ? "its own user is not listed" : "its resources are not loaded", 1);
            };
            timer.Start();
            Application.Run(form);
            return 1;
        }

        static void Exit(string report, int code)
        {
            Console.WriteLine(report);
            Console.Out.Flush();
            Environment.Exit(code);
        }
    }
}
