// Stand-in for the message server that the settings' server address names. It is not part of this
// source: this small replacement relays packets between programs that share no multicast.
// A program keeps a connection on TCP 52025, which begins with its 369-byte TeleUser, and sends
// single packets to TCP 52024 (one connection, one packet, read until the program closes it).
// Each packet is written to every connected program; a program that has gone is dropped.
using System;
using System.Collections;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;

static class Program
{
	const int ServerMsgPort = 52024;
	const int ServerRecvPort = 52025;
	const int UserInfoLength = 369;

	static ArrayList s_Clients = new ArrayList();

	static void Main()
	{
		TcpListener clients = new TcpListener(IPAddress.Any, ServerRecvPort);
		TcpListener packets = new TcpListener(IPAddress.Any, ServerMsgPort);
		clients.Start();
		packets.Start();
		Console.WriteLine("message server: programs on {0}, packets on {1}", ServerRecvPort, ServerMsgPort);
		new Thread(delegate () { AcceptClients(clients); }).Start();
		while (true)
		{
			TcpClient sender = packets.AcceptTcpClient();
			ThreadPool.QueueUserWorkItem(delegate { Relay(sender); });
		}
	}

	static void AcceptClients(TcpListener listener)
	{
		while (true)
		{
			TcpClient client = listener.AcceptTcpClient();
			ThreadPool.QueueUserWorkItem(delegate
			{
				byte[] user = new byte[UserInfoLength];
				int read = 0, n = 1;
				NetworkStream stream = client.GetStream();
				while (read < user.Length && n > 0)
				{
					n = stream.Read(user, read, user.Length - read);
					read += n;
				}
				if (read < user.Length)
				{
					client.Close();
					return;
				}
				lock (s_Clients)
					s_Clients.Add(client);
				Console.WriteLine("program connected from {0}", client.Client.RemoteEndPoint);
			});
		}
	}

	static void Relay(TcpClient sender)
	{
		MemoryStream packet = new MemoryStream();
		using (sender)
			sender.GetStream().CopyTo(packet);
		byte[] bytes = packet.ToArray();
		if (bytes.Length < 2)
			return;
		int count;
		lock (s_Clients)
		{
			for (int i = s_Clients.Count - 1; i >= 0; i--)
			{
				TcpClient client = (TcpClient)s_Clients[i];
				try
				{
					client.GetStream().Write(bytes, 0, bytes.Length);
				}
				catch (Exception)
				{
					client.Close();
					s_Clients.RemoveAt(i);
				}
			}
			count = s_Clients.Count;
		}
		Console.WriteLine("packet type {0}, {1} bytes, to {2} programs", bytes[1], bytes.Length, count);
	}
}
