/*
 * Sends one image file to another user over TCP on ConstData.ImageTransPort, using the same
 * OK-after-each-step exchange as file transfer but blocking the caller's thread. Send connects,
 * and gives up if the connection is not up 200 ms after an asynchronous connect. It then sends the
 * sender's TeleUser bytes, the bare file name, the length and the file bytes, waiting for OK after
 * each. Errors during the exchange are swallowed; only failures while creating or addressing the
 * socket are kept in m_Exp.
 */
using System;
using System.Net.Sockets;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;

namespace EasyMessenger.ClassLib
{
    public class ImageSender
    {
        private User m_Me;
        private User m_Recver;

        private string m_ImageFilePath;

        private Exception m_Exp;

	    /// <summary>
	    /// The 65535-byte buffer is shared by file chunks and reply reads.
	    /// </summary>
	    public ImageSender(User me, User recver, string imageFilePath)
	    {
		    m_Me = me;
		    m_Recver = recver;

		    m_ImageFilePath = imageFilePath;

            m_DataLen = 0;
            m_DataBuff = new byte[65535];
	    }

	    public void Send()
	    {
            try
            {
                m_Sock = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);

                // 设置连接参数
                SocketAsyncEventArgs e = new SocketAsyncEventArgs();
                // IPAddress.Parse accepts only a literal address, so a RealIP holding a host name
                // throws FormatException, which the outer catch stores in m_Exp.
                e.RemoteEndPoint = new IPEndPoint(IPAddress.Parse(m_Recver.RealIP),
                    ConstData.ImageTransPort);
                e.UserToken = m_Sock;

                // ConnectAsync returns true while the connect is still pending, and the 200 ms
                // sleep is the only wait, so a slower peer is treated as unreachable. When it
                // returns false the connect has already finished, successfully or not, and the
                // code goes on to sending.
                if (m_Sock.ConnectAsync(e))
                {
                    System.Threading.Thread.Sleep(200); // 等待200ms

                    // This path returns without setting m_Exp.
                    if (!m_Sock.Connected)
                    {
                        // Shutdown throws on a socket that never connected; Close still runs.
                        try
                        {
                            m_Sock.Shutdown(SocketShutdown.Both);
                        }
                        catch
                        {
                        }
                        m_Sock.Close();
                        m_Sock = null;
                        return;
                    }
                }
                #region 发送图片
                try
                {
                    // The inner catch drops every exception from the exchange, so m_Exp never
                    // records one; the outer finally still disconnects and closes.
                    try
                    {
                        // A 500 ms limit on each Send and Receive makes a stalled peer end the
                        // exchange with a SocketException instead of blocking the caller.
                        m_Sock.SendTimeout = 500;
                        m_Sock.ReceiveTimeout = 500;
                        TeleUser teleUser = new TeleUser(m_Me);
                        m_Sock.Send(teleUser.InfoBytes);

                        WaitResponse();

                        // Only the file name without its folders is sent.
                        m_Sock.Send(m_UTF8.GetBytes(Path.GetFileName(m_ImageFilePath)));
                        this.WaitResponse();

                        FileInfo finfo = new FileInfo(m_ImageFilePath);
                        m_Sock.Send(m_UTF8.GetBytes(finfo.Length.ToString()));
                        this.WaitResponse();

                        // A zero-length image sends no data and waits for no final OK.
                        if (finfo.Length != 0)
                        {
                            FileStream fs = new FileStream(m_ImageFilePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
                            try
                            {
                                while (true)
                                {
                                    Array.Clear(m_DataBuff, 0, m_DataBuff.Length);
                                    m_DataLen = fs.Read(m_DataBuff, 0, m_DataBuff.Length);

                                    if (m_DataLen <= 0)
                                        break;

                                    m_Sock.Send(m_DataBuff, m_DataLen, SocketFlags.None);
                                }

                                // A single OK confirms the whole image after all chunks.
                                this.WaitResponse();
                            }
                            finally
                            {
                                fs.Close();
                                fs = null;
                            }
                        }
                    }
                    catch (Exception)
                    {
                    }
                }
                finally
                {
                    // Disconnect throws on a socket that never connected or was reset; that is
                    // ignored and Close still runs.
                    try
                    {
                        m_Sock.Disconnect(false);
                    }
                    catch
                    {
                    }
                    m_Sock.Close();
                }
                #endregion
            }
            catch (Exception exp)
            {
                m_Exp = exp;
            }
	    }

        /// <summary>
        /// Any reply other than exactly OK is thrown with that text as the message, and the inner
        /// catch in Send drops it.
        /// </summary>
        private void WaitResponse()
        {
            Array.Clear(m_DataBuff, 0, m_DataBuff.Length);
            m_DataLen = m_Sock.Receive(m_DataBuff);
            string response = m_UTF8.GetString(m_DataBuff, 0, m_DataLen);
            if (response.CompareTo("OK") != 0)
            {
                throw new Exception(response);
            }
        }

        private Socket m_Sock;

        private byte[] m_DataBuff;
        private int m_DataLen;

        private Encoding m_UTF8 = Encoding.UTF8;
    }
}
