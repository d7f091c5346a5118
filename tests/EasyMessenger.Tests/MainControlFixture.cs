/*
 * Starts one MainControl for every test in the "MainControl" collection and stops it when they
 * finish. Events from the network are recorded in locked lists, and FileOffer passes file offers
 * to whichever test set it. The WaitFor helpers poll lists or conditions for up to 20 s, since
 * everything arrives on other threads. Before Start, the message server must be listening and the
 * settings must point at 127.0.0.1.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.IO;
using System.Threading;
using EasyMessenger.ClassLib;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace EasyMessenger.Tests
{
    /// <summary>
    /// The one MainControl of this test process (a second one could not bind UDP 52020), started
    /// as MainForm starts it: with DataManager's user and every handler set before Start. Its
    /// message server is the stand-in, started here on 127.0.0.1.
    /// </summary>
    public class MainControlFixture : IDisposable
    {
        public readonly MainControl Control = new MainControl();
        readonly Process m_Server;
        public readonly User Me;
        public readonly ArrayList Logins = new ArrayList();
        public readonly ArrayList Logoffs = new ArrayList();
        public readonly ArrayList Messages = new ArrayList();
        public readonly ArrayList GroupsAdded = new ArrayList();
        public readonly ArrayList SendFailures = new ArrayList();
        public FileRecvHandler FileOffer;

        public MainControlFixture()
        {
            // Handlers run on the control's threads, so each one only appends under the list's
            // lock for WaitFor to read.
            Control.OnUserLogin += u => Add(Logins, u);
            Control.OnUserLogoff += u => Add(Logoffs, u);
            Control.OnMessageRecieved += m => Add(Messages, m);
            Control.OnGroupAdded += (from, g) => Add(GroupsAdded, g);
            Control.OnMessageSentFailed += (e, m) => Add(SendFailures, m);
            Control.OnFileRecieving += r => FileOffer(r);
            // Runs MessageServer.exe from the test assembly's folder under mono. Output is not
            // redirected.
            m_Server = Process.Start(new ProcessStartInfo("mono", "\"" + Path.Combine(
                Path.GetDirectoryName(new Uri(typeof(MainControlFixture).Assembly.CodeBase).LocalPath), "MessageServer.exe") + "\"")
                { UseShellExecute = false });
            // Start must not run until the server accepts on its packet port. Each refused
            // connection counts as not ready, for up to 20 s.
            Assert.True(WaitFor(() =>
            {
                try { new System.Net.Sockets.TcpClient("127.0.0.1", ConstData.ServerMsgPort).Close(); return true; }
                catch (System.Net.Sockets.SocketException) { return false; }
            }));
            DataManager.SetUDPServer("127.0.0.1");
            Me = DataManager.GetUserInfo();
            Control.Start(Me);
            // Start only counts as done once this process has seen its own login, which shows that
            // the network path works.
            Assert.NotNull(WaitFor(Logins, (User u) => u.IP == Me.IP));
        }

        static void Add(ArrayList list, object item)
        {
            // Locks the same SyncRoot that WaitFor holds while it enumerates, so an append cannot
            // change a list in the middle of a scan.
            lock (list.SyncRoot) list.Add(item);
        }

        /// <summary>The first item of the list that matches, waiting up to 20 s; null if none.</summary>
        public static T WaitFor<T>(ArrayList list, Func<T, bool> match) where T : class
        {
            // Rescans the whole list every 50 ms and returns the first match. Each item is cast to
            // T, so the list passed in must hold only that type.
            var clock = Stopwatch.StartNew();
            while (clock.ElapsedMilliseconds < 20000)
            {
                lock (list.SyncRoot)
                    foreach (T item in list)
                        if (match(item)) return item;
                Thread.Sleep(50);
            }
            return null;
        }

        public static bool WaitFor(Func<bool> done)
        {
            var clock = Stopwatch.StartNew();
            // The condition is checked before any sleep, so something already true returns at
            // once. Otherwise it returns false after about 20 s.
            while (!done())
            {
                if (clock.ElapsedMilliseconds > 20000) return false;
                Thread.Sleep(50);
            }
            return true;
        }

        public void Dispose()
        {
            // The control is closed before the server is killed, and the server process is ended
            // outright.
            Control.Close();
            m_Server.Kill();
        }
    }

    /// <summary>
    /// Binds the collection name used by [Collection("MainControl")] to this fixture, so its tests
    /// share one instance.
    /// </summary>
    [CollectionDefinition("MainControl")]
    public class MainControlCollection : ICollectionFixture<MainControlFixture>
    {
    }
}
