/*
 * Sends UDP datagrams to the fixed ConstData.UDPIP and UDPPort through one UdpClient, which is
 * built on creation, rebuilt on the next Send after any failure, and closed by the finalizer.
 */
using System;
using System.Net.Sockets;

namespace EasyMessenger.ClassLib
{
    public class SendBC
    {
        private UdpClient m_UdpClient;

        public SendBC()
        {
            try
            {
                // UdpClient(host, port) sets the default remote end point, so Send needs no
                // address; if this throws, the client stays null until the next Send.
                m_UdpClient = new UdpClient(ConstData.UDPIP, ConstData.UDPPort);
            }
            catch (Exception)
            {
                m_UdpClient = null;
            }
        }

        ~SendBC()
        {
            if (m_UdpClient != null)
                m_UdpClient.Close();
        }

        public void Send(byte[] message)
        {
            try
            {
                if (m_UdpClient == null)
                    m_UdpClient = new UdpClient(ConstData.UDPIP, ConstData.UDPPort);

                m_UdpClient.Send(message, message.Length);
            }
            catch (Exception)
            {
                // On failure the client is closed and rebuilt on the next Send. This message is
                // lost silently.
                if (m_UdpClient != null)
                    m_UdpClient.Close();
                m_UdpClient = null;
            }
        }
    }
}
