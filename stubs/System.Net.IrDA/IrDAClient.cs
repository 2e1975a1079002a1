// Stand-in for System.Net.IrDA, the .NET Compact Framework's infrared client, which no registry
// serves. Instead of beaming, it opens a TCP connection on this machine to the valve stand-in
// (stubs/ValveStandIn), on the port named by the IRDA_PORT environment variable.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;

namespace System.Net.IrDA
{
	public class IrDAClient
	{
		public const int DEFAULT_PORT = 47011;
		private const int TIMEOUT = 3000;	// ms, so a silent valve does not hang the handheld
		private TcpClient link;

		/// <summary>
		/// Connects to the device that offers the service; throws SocketException when none answers.
		/// </summary>
		public IrDAClient(string service)
		{
			string port = Environment.GetEnvironmentVariable("IRDA_PORT");
			link = new TcpClient();
			link.ReceiveTimeout = TIMEOUT;
			link.SendTimeout = TIMEOUT;
			link.Connect(IPAddress.Loopback, port == null ? DEFAULT_PORT : Convert.ToInt32(port));
		}

		public Stream GetStream()
		{
			return link.GetStream();
		}

		public void Close()
		{
			link.Close();
		}
	}
}
