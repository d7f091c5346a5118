/*
 * Runs a background thread that listens on TCP port ConstData.ImageTransPort and receives image
 * files, one connection at a time. Each connection follows a handshake: a block of exactly
 * TeleUser.UserInfoLength bytes, then a file name, then a decimal length, each answered with "OK",
 * then the file bytes. Data is written to a ".bak" file in a ReceivedImages folder beside the
 * assembly and then moved over the final name. Start must run before Close, since Close uses the
 * thread that Start creates.
 */
namespace EasyMessenger.ClassLib
{
    using System;
    using System.IO;
    using System.Net;
    using System.Net.Sockets;
    using System.Reflection;
    using System.Text;
    using System.Threading;

    public class ImageRecver
    {
        /// <summary>
        /// One buffer reused for every receive; each handshake field is read with a single Receive
        /// call into it.
        /// </summary>
        private byte[] m_DataBuff = new byte[65535];
        /// <summary>
        /// Byte count of the latest Receive; zero means the peer closed the connection.
        /// </summary>
        private int m_DataLen;
        private Socket m_ListenSock;
        /// <summary>
        /// Checked by both worker loops so they stop instead of retrying or accepting again.
        /// </summary>
        private bool m_IsClosing;
        private Thread m_WaitFileThread;
        private Encoding m_UTF8 = Encoding.UTF8;

        /// <summary>
        /// Closing the listening socket makes a blocked Accept throw, so the thread leaves through
        /// the outer catch.
        /// </summary>
        public void Close()
        {
            this.m_IsClosing = true;
            this.m_ListenSock.Close();
            this.m_WaitFileThread.Abort();
        }

        /// <summary>
        /// Turns a zero-byte receive into a SocketException, which the per-connection catch
        /// swallows, abandoning that transfer.
        /// </summary>
        private void AssertRecvedData()
        {
            if (this.m_DataLen == 0)
            {
                throw new SocketException();
            }
        }

        public void Start()
        {
            this.m_IsClosing = false;
            this.m_WaitFileThread = new Thread(new ThreadStart(this.WaitFileThreadFun));
            this.m_WaitFileThread.Start();
        }

        private void WaitFileThreadFun()
        {
            while (!this.m_IsClosing)
            {
                try
                {
                    // Any failure to create, bind or listen is retried every 10 ms until it
                    // succeeds or Close sets the flag.
                    this.m_ListenSock = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
                    this.m_ListenSock.Bind(new IPEndPoint(IPAddress.Any, ConstData.ImageTransPort));
                    this.m_ListenSock.Listen(5);
                    break;
                }
                catch
                {
                    Thread.Sleep(10);
                }
            }
            // Connections are handled one at a time; other senders wait in the backlog of 5.
            while (!this.m_IsClosing)
            {
                try
                {
                    Socket socket = this.m_ListenSock.Accept();
                    try
                    {
                        string fileName;
                        long fileLength;
                        FileStream stream;
                        string tempPath;
                        Assembly assembly = Assembly.GetAssembly(this.GetType());
                        // Folder of the assembly file, found by cutting Location at its last
                        // separator.
                        string directoryName = assembly.Location.Substring(0, assembly.Location.LastIndexOf(Path.DirectorySeparatorChar));
                        // Every exception in this exchange is swallowed by the empty catch, so one
                        // failed transfer does not stop the accept loop.
                        try
                        {
                            // A peer silent for more than one second makes Receive throw, ending
                            // this transfer.
                            socket.SendTimeout = 1000;
                            socket.ReceiveTimeout = 1000;
                            Array.Clear(this.m_DataBuff, 0, this.m_DataBuff.Length);
                            this.m_DataLen = socket.Receive(this.m_DataBuff, 0, this.m_DataBuff.Length, SocketFlags.None);
                            // Anything other than exactly UserInfoLength bytes closes the
                            // connection unanswered; the continue still runs the outer finally,
                            // whose second Close is wrapped in its own try.
                            if (this.m_DataLen == TeleUser.UserInfoLength)
                            {
                                socket.Send(this.m_UTF8.GetBytes("OK"));
                            }
                            else
                            {
                                socket.Disconnect(false);
                                socket.Close();
                                continue;
                            }
                            Array.Clear(this.m_DataBuff, 0, this.m_DataBuff.Length);
                            this.m_DataLen = socket.Receive(this.m_DataBuff, 0, this.m_DataBuff.Length, SocketFlags.None);
                            this.AssertRecvedData();
                            fileName = this.m_UTF8.GetString(this.m_DataBuff, 0, this.m_DataLen);
                            socket.Send(this.m_UTF8.GetBytes("OK"));
                            Array.Clear(this.m_DataBuff, 0, this.m_DataBuff.Length);
                            this.m_DataLen = socket.Receive(this.m_DataBuff, 0, this.m_DataBuff.Length, SocketFlags.None);
                            this.AssertRecvedData();
                            // The length arrives as decimal text, such as "20480"; non-numeric
                            // text makes long.Parse throw and the transfer is dropped.
                            fileLength = long.Parse(this.m_UTF8.GetString(this.m_DataBuff, 0, this.m_DataLen));
                            socket.Send(this.m_UTF8.GetBytes("OK"));
                            string imageDir = Path.Combine(directoryName, "ReceivedImages");
                            if (!Directory.Exists(imageDir))
                            {
                                Directory.CreateDirectory(imageDir);
                            }
                            // Only the last segment of the sent name is kept, so "a/b/pic.png" is
                            // stored as pic.png in ReceivedImages.
                            string filePath = Path.Combine(imageDir, Path.GetFileName(fileName));
                            tempPath = filePath + ".bak";
                            stream = new FileStream(tempPath, FileMode.Create, FileAccess.Write, FileShare.ReadWrite);
                            long receivedLength = 0L;
                            try
                            {
                                // With length zero nothing is read and no final "OK" is sent, but
                                // the finally still moves the empty .bak into place because 0 >=
                                // 0.
                                if (fileLength != 0L)
                                {
                                    while (receivedLength < fileLength)
                                    {
                                        Array.Clear(this.m_DataBuff, 0, this.m_DataBuff.Length);
                                        this.m_DataLen = socket.Receive(this.m_DataBuff, 0, this.m_DataBuff.Length, SocketFlags.None);
                                        if (this.m_DataLen == 0)
                                        {
                                            // Throws, so the finally sees a short count, leaves
                                            // the .bak and keeps the existing image.
                                            this.AssertRecvedData();
                                        }
                                        // For a length of 100000 the reads might bring 65535 then
                                        // 34465 bytes; extra bytes in the last read are written
                                        // too.
                                        receivedLength += this.m_DataLen;
                                        stream.Write(this.m_DataBuff, 0, this.m_DataLen);
                                    }
                                    socket.Send(this.m_UTF8.GetBytes("OK"));
                                }
                            }
                            finally
                            {
                                stream.Close();
                                // Only a whole image replaces the one already there.
                                if (receivedLength >= fileLength)
                                {
                                    if (File.Exists(filePath))
                                    {
                                        // The existing file is deleted first because File.Move
                                        // throws when the destination exists.
                                        File.Delete(filePath);
                                    }
                                    File.Move(tempPath, filePath);
                                }
                            }
                        }
                        catch
                        {
                        }
                    }
                    finally
                    {
                        try
                        {
                            // An error here stays inside this try, so it cannot reach the outer
                            // catch that ends the thread.
                            socket.Close();
                        }
                        catch
                        {
                        }
                    }
                }
                catch (Exception)
                {
                    // Reached when Accept fails, such as after Close shuts the listening socket;
                    // the thread ends.
                    return;
                }
            }
            // Reached only when the flag is set between connections.
            this.m_ListenSock.Close();
        }
    }
}
