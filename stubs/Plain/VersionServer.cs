// Stand-in for the game's version server (a UDP service of the game's maker): answers each request with the oldest supported build given to it, on a loopback address only.
using System;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace UnityEngine
{
	public class VersionServer : IDisposable
	{
		// the port the game asks on (BuildVersion)
		public const int gamePort = 40010;

		readonly UdpClient socket;
		readonly byte[] reply;
		public int requests;

		// address must be a loopback one (127.x.x.x or ::1)
		public VersionServer(int minBuild, string address = "127.0.0.1", int port = gamePort)
		{
			IPAddress ip = IPAddress.Parse(address);
			if (!IPAddress.IsLoopback(ip))
				throw new ArgumentException("the version server stand-in listens on loopback only, not " + address);
			reply = Encoding.ASCII.GetBytes(minBuild.ToString());
			socket = new UdpClient(new IPEndPoint(ip, port));
			new Thread(Serve) { IsBackground = true, Name = "VersionServer" }.Start();
		}

		void Serve()
		{
			try
			{
				while (true)
				{
					IPEndPoint from = new IPEndPoint(IPAddress.Any, 0);
					socket.Receive(ref from);
					Interlocked.Increment(ref requests);
					socket.Send(reply, reply.Length, from);
				}
			}
			catch (ObjectDisposedException) { }
			catch (SocketException) { }
		}

		public void Dispose() { socket.Close(); }
	}
}
