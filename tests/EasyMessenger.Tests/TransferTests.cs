using System;
using System.IO;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using EasyMessenger.ClassLib;
using Xunit;

namespace EasyMessenger.Tests
{
    /// <summary>Files and pictures over 127.0.0.1 to the receivers that MainControl starts.</summary>
    [Collection("MainControl")]
    public class TransferTests
    {
        readonly MainControlFixture m_Fixture;

        public TransferTests(MainControlFixture fixture)
        {
            m_Fixture = fixture;
        }

        /// <summary>
        /// A new temporary folder per call, so no test sees another's files.
        /// </summary>
        static string NewFolder()
        {
            string dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            return dir;
        }

        /// <summary>
        /// The loopback address for both the user address and the real address, used as sender and
        /// receiver, so the offer comes back to this process.
        /// </summary>
        User Peer()
        {
            return new User("发送者", "127.0.0.1", 1, "", ConstData.EMVersion, "127.0.0.1", "");
        }

        /// <summary>Sends the files, accepting the offer into a new folder; returns the receiver.</summary>
        FileRecver Send(FileSender sender, string saveFolder)
        {
            FileRecver recver = null;
            var done = new ManualResetEvent(false);
            // Set before sender.Start so the offer cannot arrive before a handler is in place.
            m_Fixture.FileOffer = r =>
            {
                recver = r;
                // The save folder is set before r.Start, which begins receiving into it.
                r.SaveFolder = saveFolder;
                r.FileRecvFinished += x => done.Set();
                // Cancellation also releases the wait, so a refused transfer ends the wait early
                // and its cause is read from the receiver's Exp.
                r.FileRecvCancelled += x => done.Set();
                r.Start();
            };
            sender.Start();
            // Waits up to 20 s for either event; on time-out the test fails here.
            Assert.True(done.WaitOne(20000));
            return recver;
        }

        [Fact]
        public void AFolderArrivesWhole()
        {
            string src = NewFolder(), save = NewFolder();
            Directory.CreateDirectory(Path.Combine(src, "文件夹", "sub"));
            string a = Path.Combine(src, "文件夹", "a.txt"), b = Path.Combine(src, "文件夹", "sub", "b.bin"),
                empty = Path.Combine(src, "文件夹", "empty.txt");
            File.WriteAllText(a, "内容 a");
            var big = new byte[200000];
            // Seeded random data, so a failing comparison always uses the same bytes.
            new Random(1).NextBytes(big);
            File.WriteAllBytes(b, big);
            File.WriteAllText(empty, "");
            // Includes an empty file, which must still be created at the far end.
            string[] files = { a, empty, b };

            // Names are sent relative to src, so a.txt arrives as "文件夹/a.txt" under the save
            // folder.
            var sender = new FileSender(Peer(), Peer(), src, files, 0);
            FileRecver recver = Send(sender, save);

            Assert.Null(recver.Exp);
            Assert.Equal(3, recver.FileCount);
            Assert.Equal("发送者", recver.From.UserName);
            Assert.Contains(Path.Combine("文件夹", "a.txt"), recver.FileNames);
            Assert.Equal("内容 a", File.ReadAllText(Path.Combine(save, "文件夹", "a.txt")));
            Assert.Equal(big, File.ReadAllBytes(Path.Combine(save, "文件夹", "sub", "b.bin")));
            Assert.True(File.Exists(Path.Combine(save, "文件夹", "empty.txt")));
        }

        [Fact]
        public void ANameThatClimbsOutOfTheSaveFolderIsRefused()
        {
            string src = NewFolder(), save = NewFolder();
            string inner = Path.Combine(src, "inner");
            Directory.CreateDirectory(inner);
            File.WriteAllText(Path.Combine(src, "escape.txt"), "x");
            // Relative to the base folder inner, this name is "../escape.txt", which points one
            // level above wherever it is saved.
            string[] files = { Path.Combine(inner, "..", "escape.txt") };

            var sender = new FileSender(Peer(), Peer(), inner, files, 1);
            // Saving into save/in means a file that climbs out one level would land in save, where
            // the test looks for it.
            FileRecver recver = Send(sender, Path.Combine(save, "in"));

            // The receiver records an IOException and writes nothing outside its folder.
            Assert.IsType<IOException>(recver.Exp);
            Assert.False(File.Exists(Path.Combine(save, "escape.txt")));
        }

        [Fact]
        public void APictureIsStoredInReceivedImages()
        {
            string src = NewFolder();
            // A Guid name keeps this picture apart from others in the shared ReceivedImages
            // folder.
            string picture = Path.Combine(src, Guid.NewGuid().ToString("N") + ".png");
            var bytes = new byte[150000];
            new Random(2).NextBytes(bytes);
            File.WriteAllBytes(picture, bytes);

            new ImageSender(Peer(), Peer(), picture).Send();

            string stored = Path.Combine(Path.GetDirectoryName(typeof(ImageRecver).Assembly.Location),
                "ReceivedImages", Path.GetFileName(picture));
            Assert.True(MainControlFixture.WaitFor(() => File.Exists(stored)));
            Assert.Equal(bytes, File.ReadAllBytes(stored));

            // A second transfer of that name that breaks off leaves the stored picture as it was.
            var peer = new TcpClient("127.0.0.1", ConstData.ImageTransPort);
            peer.ReceiveTimeout = 20000;
            NetworkStream stream = peer.GetStream();
            var ok = new byte[2];
            // The handshake is played by hand: user info, file name, then length as text. Each
            // step is answered with 2 bytes before the next is sent.
            foreach (byte[] step in new[] { new TeleUser(Peer()).InfoBytes, Encoding.UTF8.GetBytes(Path.GetFileName(picture)),
                Encoding.UTF8.GetBytes(bytes.Length.ToString()) })
            {
                stream.Write(step, 0, step.Length);
                Assert.Equal(2, stream.Read(ok, 0, 2));
            }
            // Only 1000 of the 150000 bytes are sent before the sending side is shut down.
            stream.Write(bytes, 0, 1000);
            peer.Client.Shutdown(SocketShutdown.Send);
            // A read of 0 shows the receiver closed the connection instead of waiting for the
            // rest.
            Assert.Equal(0, stream.Read(ok, 0, 2));
            peer.Close();
            // The broken transfer must leave the first stored copy byte for byte as it was.
            Assert.Equal(bytes, File.ReadAllBytes(stored));
        }

        [Fact]
        public void AnOfferWhoseSenderHasGoneIsCancelledAlsoWhenAcceptedAfterwards()
        {
            string file = Path.Combine(NewFolder(), "a.txt");
            File.WriteAllText(file, "x");
            var sender = new FileSender(Peer(), Peer(), Path.GetDirectoryName(file), new[] { file }, 1);
            FileRecver recver = null;
            int cancels = 0;
            m_Fixture.FileOffer = r =>
            {
                // Counted with Interlocked because the event is raised on a receiver thread.
                r.FileRecvCancelled += x => Interlocked.Increment(ref cancels);
                // The receiver is not started, so the offer stays pending.
                recver = r;
            };
            sender.Start();
            Assert.True(MainControlFixture.WaitFor(() => recver != null));
            // Stopping the sender while the offer is pending must cancel it once.
            sender.Stop();
            Assert.True(MainControlFixture.WaitFor(() => cancels == 1));
            recver.SaveFolder = NewFolder();
            // Accepting after the sender has gone must raise a second cancel instead of receiving.
            recver.Start();
            Assert.True(MainControlFixture.WaitFor(() => cancels == 2));
        }
    }
}
