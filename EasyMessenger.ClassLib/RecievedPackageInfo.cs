/*
 * Pairs a sender's IP string with the raw bytes of a received packet, both set at construction and
 * read-only afterwards.
 */
using System.Net.Sockets;
using System.Windows.Forms;

namespace EasyMessenger.ClassLib
{
	public class RecievedPackageInfo
	{
		private string m_RemoteIP;
		private byte[] m_DataBytes;

		public string RemoteIP
		{
			get
			{
				return m_RemoteIP;
			}
		}

		public byte[] DataBytes
		{
			get
			{
				return m_DataBytes;
			}
		}

		public RecievedPackageInfo(string remoteIP,byte[] dataBytes)
		{
			this.m_RemoteIP=remoteIP;
			this.m_DataBytes=dataBytes;
		}
	}
}
