using System;
using System.Net.Sockets;

namespace EasyMessenger.ClassLib
{
    /// <summary>
    /// Sends datagrams to the ConstData UDP endpoint and never throws.
    /// </summary>
    public class SendBC
    {
        private UdpClient s;

        public SendBC()
        {
            try
            {
                s = new UdpClient(ConstData.UDPIP, ConstData.UDPPort);
            }
            catch (Exception)
            {
                s = null;
            }
        }

        ~SendBC()
        {
            if (s != null)
                s.Close();
        }

        public void Send(byte[] message)
        {
            try
            {
                if (s == null)
                    s = new UdpClient(ConstData.UDPIP, ConstData.UDPPort);

                s.Send(message, message.Length);
            }
            catch (Exception)
            {
                // On failure the client is closed and rebuilt on the next Send. This message is
                // lost silently.
                if (s != null)
                    s.Close();
                s = null;
            }
        }
    }
}
