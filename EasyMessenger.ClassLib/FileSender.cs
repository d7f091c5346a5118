/*
 * Sends a set of files to another user over TCP on a worker thread, in a request/reply exchange
 * where each step waits for the receiver to answer with the text OK. Start launches SendThreadFun,
 * which connects to the receiver's RealIP and sends the sender's TeleUser bytes. It then sends the
 * file count, the total size and a short name list, waits for acceptance, and streams each file as
 * its relative name, its length and its raw bytes. The progress fields are written by the worker
 * and can be read from the callbacks or from other threads while it runs. Stop aborts by closing
 * the socket from outside, and any exception ends in FileSendCancelled with Exp set.
 */
using System;
using System.IO;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace EasyMessenger.ClassLib
{
    /// <summary>
    /// Each callback is invoked on the worker thread with the sender itself, so handlers can read
    /// its progress properties.
    /// </summary>
    public delegate void FileSendHandler(FileSender sender);

    public class FileSender
    {
        private User m_Me;
        /// <summary>
        /// Its RealIP is the address Connect dials.
        /// </summary>
        private User m_Recver;

        /// <summary>
        /// Folder prefix removed from each path to build the names sent to the receiver.
        /// </summary>
        private string m_StartFolder;

        private string[] m_FileNames;
        /// <summary>
        /// Total given by the caller and only reported through TotalSize; SendFileInfo sends its
        /// own sum of the file lengths instead.
        /// </summary>
        private long m_TotalSize;

        private Socket m_Sock;

        /// <summary>
        /// One 65535-byte buffer is shared by reply reads and file chunks, so each chunk sent is at
        /// most 65535 bytes.
        /// </summary>
        private byte[] m_DataBuff;
        private int m_DataLen;

        private Thread m_FileSendThread;

        /// <summary>
        /// 1-based index of the file being sent, 0 before the first file; while the third file is
        /// sent it is 3.
        /// </summary>
        private int m_CurFileIndex;
        public int CurFileIndex
        {
            get { return m_CurFileIndex; }
        }

        /// <summary>
        /// Bytes of the current file read and sent so far; reset to 0 at the start of each
        /// non-empty file.
        /// </summary>
        private long m_CurSentLen;
        public long CurSentLen
        {
            get { return m_CurSentLen; }
        }

        /// <summary>
        /// Length of the current non-empty file; a zero-length file leaves this and CurSentLen at
        /// the previous file's values.
        /// </summary>
        private long m_CurFileSize;
        public long CurFileSize
        {
            get { return m_CurFileSize; }
        }

        private string m_CurFileName;
        public string CurFileName
        {
            get { return m_CurFileName; }
        }

        private Exception m_Exp;

        /// <summary>
        /// Built by SendFileInfo, so it is null until the worker has got that far.
        /// </summary>
        private string m_FileNameListStr;
        public string FileNameListStr
        {
            get
            {
                return m_FileNameListStr;
            }
        }

        /// <summary>
        /// Plain delegate fields rather than events; each is checked for null and invoked on the
        /// worker thread.
        /// </summary>
        public FileSendHandler FileSendStarted;
        public FileSendHandler FileSendCancelled;
        public FileSendHandler FileSendFinished;

        public string[] FileNames
        {
            get { return m_FileNames; }
        }

        public long TotalSize
        {
            get { return m_TotalSize; }
        }

        public int FileCount
        {
	        get { return m_FileNames.Length; }
        }

        private Encoding m_UTF8 = Encoding.UTF8;

        public Exception Exp
        {
            get { return m_Exp; }
        }

	    /// <summary>
	    /// Only stores the arguments and resets progress; nothing touches the network or the files
	    /// until Start.
	    /// </summary>
	    public FileSender(User me, User recver, string startFolder,string[] fileNames, long totalSize)
        {
            this.m_DataLen = 0;
            this.m_DataBuff = new byte[65535];

            this.m_Me = me;
            this.m_Recver = recver;

            this.m_StartFolder = startFolder;
            // The trailing separator makes Replace strip the folder and its separator, so "C:\a"
            // becomes "C:\a\" and "C:\a\b\x.txt" is sent as "b\x.txt".
            if (!this.m_StartFolder.EndsWith(Path.DirectorySeparatorChar.ToString()))
                this.m_StartFolder += Path.DirectorySeparatorChar;
            this.m_FileNames = fileNames;
            this.m_TotalSize = totalSize;

            this.m_CurFileIndex = 0;
            this.m_CurSentLen = 0;
            this.m_CurFileSize = 0;
            this.m_CurFileName = "";
        }

        /// <summary>
        /// Runs the whole transfer on a new foreground thread and returns at once; results arrive
        /// only through the three callbacks and Exp.
        /// </summary>
        public void Start()
        {
            m_FileSendThread = new Thread(new ThreadStart(this.SendThreadFun));
            m_FileSendThread.Start();
        }

        public void Stop()
        {
            // Before the worker has made the socket there is nothing to stop; after the transfer
            // the socket is closed already and Shutdown throws.
            if (m_Sock == null)
                return;
            try
            {
                m_Sock.Shutdown(SocketShutdown.Both);
            }
            catch (Exception)
            {
            }
            // Closing here makes the worker's blocked Send or Receive fail, so a cancel takes the
            // same path as a network error: Exp is set and FileSendCancelled is raised.
            m_Sock.Close();
        }

        /// <summary>
        /// Any failure in Connect or the exchange sets Exp, closes the socket and raises
        /// FileSendCancelled. Disconnect runs only once Connect has succeeded.
        /// </summary>
        private void SendThreadFun()
        {
            // The inner finally disconnects even when the exchange throws; an exception from
            // Disconnect itself also reaches the catch below and ends in FileSendCancelled.
            try
            {
                Connect();
                try
                {
                    SendUserInfo();
                    SendFileInfo();
                    SendFiles();
                }
                finally
                {
                    Disconnect();
                }
            }
            catch (Exception exp)
            {
                m_Exp = exp;
                // Null only when creating the socket failed.
                if (m_Sock != null)
                    m_Sock.Close();

                if (FileSendCancelled != null)
                    FileSendCancelled.Invoke(this);
            }
            return;
        }

        private void Connect()
        {
            // IPv4 TCP socket, so RealIP must resolve to an IPv4 address.
            this.m_Sock = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
            this.m_Sock.Connect(m_Recver.RealIP, ConstData.FileTransPort);
        }

        private void Disconnect()
        {
            // Disconnect(false) ends the connection and marks the socket as not reusable before
            // Close releases it.
            this.m_Sock.Disconnect(false);
            this.m_Sock.Close();
        }

        private void SendUserInfo()
        {
            TeleUser teleUser = new TeleUser(m_Me);
            // The fixed-size TeleUser block is the first thing the receiver reads, and it must
            // answer OK before anything else is sent.
            this.m_Sock.Send(teleUser.InfoBytes);

            WaitResponse();
        }

        private void SendFileInfo()
        {
            long totalFileSize = 0;
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < this.m_FileNames.Length; i++)
            {
                // FileInfo.Length throws if a file is missing, which aborts the transfer before
                // any file data is sent.
                FileInfo finfo = new FileInfo(this.m_FileNames[i]);
                totalFileSize += finfo.Length;
                // At most eleven names (indices 0 to 10) go into the list, followed by one "..."
                // line when there are more; for example, 15 files give 11 names and "...".
                if (i <= 10)
                    sb.AppendLine(this.m_FileNames[i].Replace(this.m_StartFolder, ""));
                else if (i == 11)
                    sb.AppendLine("...");
            }

            this.m_FileNameListStr = sb.ToString();
            
            // Count, total size and list go out as UTF-8 text, each answered by OK; waiting
            // between sends keeps them out of a single TCP read, since TCP keeps no message
            // boundaries.
            this.m_Sock.Send(m_UTF8.GetBytes(this.m_FileNames.Length.ToString()));
            this.WaitResponse();
            this.m_Sock.Send(m_UTF8.GetBytes(totalFileSize.ToString()));
            this.WaitResponse();
            this.m_Sock.Send(m_UTF8.GetBytes(this.m_FileNameListStr));
            this.WaitResponse();
        }

        private void WaitResponse()
        {
            Array.Clear(m_DataBuff, 0, m_DataBuff.Length);
            m_DataLen = m_Sock.Receive(m_DataBuff);
            string response = m_UTF8.GetString(m_DataBuff, 0, m_DataLen);
            // The whole reply must be exactly OK; any other text becomes the message of the thrown
            // Exception, which SendThreadFun stores in Exp.
            if (response.CompareTo("OK") != 0)
            {
                throw new Exception(response);
            }
        }

        private void SendFiles()
        {
            // The receiver may answer with other text before it accepts. The loop drops every
            // reply until one equals OK, and a zero-byte read from a closed connection ends the
            // wait with a SocketException.
            string response = "Wait";
            do
            {
                Array.Clear(m_DataBuff, 0, m_DataBuff.Length);
                m_DataLen = m_Sock.Receive(m_DataBuff);
                if (m_DataLen == 0)
                    throw new SocketException();
                response = m_UTF8.GetString(m_DataBuff, 0, m_DataLen);
            } while (response.CompareTo("OK") != 0);

            m_CurFileIndex = 0;
            m_CurSentLen = 0;
            m_CurFileSize = 0;
            m_CurFileName = "";

            if (FileSendStarted != null)
                FileSendStarted.Invoke(this);

            for (int i = 0; i < this.m_FileNames.Length; i++)
            {
                m_CurFileIndex = i + 1;

                // For each file the order is: relative name, OK, length as decimal text, OK, then
                // the raw bytes followed by a single OK for the whole file.
                m_Sock.Send(m_UTF8.GetBytes(m_FileNames[i].Replace(m_StartFolder, "")));
                this.WaitResponse();

                m_CurFileName = m_FileNames[i].Replace(m_StartFolder, "");

                FileInfo finfo = new FileInfo(m_FileNames[i]);
                m_Sock.Send(m_UTF8.GetBytes(finfo.Length.ToString()));
                this.WaitResponse();

                // A zero-length file is announced with length 0 and gets no data and no final OK.
                if (finfo.Length != 0)
                {
                    m_CurSentLen = 0;
                    m_CurFileSize = finfo.Length;

                    // FileShare.ReadWrite lets a file be sent while another program still has it
                    // open for writing.
                    FileStream fs = new FileStream(m_FileNames[i], FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
                    try
                    {
                        while (true)
                        {
                            Array.Clear(m_DataBuff, 0, m_DataBuff.Length);
                            m_DataLen = fs.Read(m_DataBuff, 0, m_DataBuff.Length);

                            // Added before the end check; at end of file the read returns 0, so
                            // the sum is unchanged and equals CurFileSize once the whole file is
                            // read.
                            m_CurSentLen += m_DataLen;

                            if (m_DataLen <= 0)
                                break;

                            // Only the bytes actually read are sent, which matters for the last,
                            // shorter chunk.
                            m_Sock.Send(m_DataBuff, m_DataLen, SocketFlags.None);
                        }

                        // The receiver confirms only after all bytes of the file, so chunks are
                        // streamed with no per-chunk replies.
                        this.WaitResponse();
                    }
                    finally
                    {
                        fs.Close();
                        fs = null;
                    }
                }
            }

            // Raised only after every file has been confirmed; Disconnect runs after it, in
            // SendThreadFun's finally.
            if (FileSendFinished != null)
                FileSendFinished.Invoke(this);

            return;
        }
    }
}
