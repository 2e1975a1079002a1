// Stand-in for the thermostatic valve that the handheld reads over infrared. It is a plain device
// stand-in, not the valve's firmware: it listens on this machine for the frames that the IrDA
// stand-in (stubs/System.Net.IrDA) carries, keeps the valve's memory, starting from valve.txt
// beside it, answers each read from that memory, keeps what each write carries so that the next
// read answers it, and logs the disinfection runs that arm and trigger start.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace ValveStandIn
{
	public class Valve
	{
		private const int FRAME = 40;
		private const byte ERROR = 0x80;
		private const int LOG_READ = 0x49;
		private const int CONFIG_READ = 0x18;
		private const int MAX_SAMPLES = 120;
		// Where a write lands: the write command, the read command that answers it later, the
		// offset in that answer, the offset in the written data (from frame index 3), the length.
		private static readonly int[,] WRITES = {
			{ 0x8B, 0x0B, 0, 0, 10 },	// valve config; the location after it stays
			{ 0x8C, 0x0C, 0, 0, 12 },	// shower
			{ 0x8D, 0x0D, 0, 0, 13 },	// bath
			{ 0x95, 0x15, 0, 0, 1 },	// calibration
			{ 0x97, 0x17, 0, 0, 4 },	// interface flow times
			{ 0x98, 0x18, 0, 0, FRAME - 3 },	// disinfection configuration
			{ 0xC3, 0x43, 0, 0, 4 },	// commission date
			{ 0xC3, 0x0B, 10, 4, 16 },	// and location
			{ 0xCC, 0x4D, 0, 0, 4 },	// service date
			{ 0xCC, 0x4E, 0, 4, 2 },	// and technician
		};
		private Dictionary<int, byte[]> memory = new Dictionary<int, byte[]>();
		private byte[] log = new byte[1];	// a first byte of zero: no run logged
		private bool armed;
		private TcpListener listener;

		public Valve(string dataFile)
		{
			foreach (string line in File.ReadAllLines(dataFile))
			{
				string[] bytes = line.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
				if (bytes.Length == 0 || bytes[0] == "#")
					continue;
				byte[] answer = new byte[FRAME - 3];
				for (int i = 1; i < bytes.Length; i++)
					answer[i - 1] = Convert.ToByte(bytes[i], 16);
				memory[Convert.ToByte(bytes[0], 16)] = answer;
			}
		}

		public static void Main(string[] args)
		{
			string port = Environment.GetEnvironmentVariable("IRDA_PORT");
			Valve valve = new Valve(args.Length > 0 ? args[0] : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "valve.txt"));
			Console.WriteLine("Valve stand-in on port " + valve.Start(port == null ? 47011 : Convert.ToInt32(port)));
			Thread.Sleep(Timeout.Infinite);
		}

		/// <summary>
		/// Listens on the loopback port (0 picks a free one) and returns the port.
		/// </summary>
		public int Start(int port)
		{
			listener = new TcpListener(IPAddress.Loopback, port);
			listener.Start();
			Thread serve = new Thread(Serve);
			serve.IsBackground = true;
			serve.Start();
			return ((IPEndPoint)listener.LocalEndpoint).Port;
		}

		public void Stop()
		{
			listener.Stop();
		}

		// One frame in and one answer out a connection. The answer is a frame too: block, command,
		// the length of the data, then the data.
		private void Serve()
		{
			while (true)
			{
				TcpClient client;
				try
				{
					client = listener.AcceptTcpClient();
				}
				catch (Exception)
				{
					return;		// stopped
				}
				try
				{
					NetworkStream stream = client.GetStream();
					byte[] frame = new byte[FRAME];
					int got = 0, n = 1;
					while (got < FRAME && n > 0)
						got += n = stream.Read(frame, got, FRAME - got);
					byte[] data = Answer(frame);
					stream.Write(new byte[] { frame[0], frame[1], (byte)data.Length }, 0, 3);
					stream.Write(data, 0, data.Length);
				}
				catch (IOException)
				{
				}
				client.Close();
			}
		}

		private byte[] Answer(byte[] frame)
		{
			int command = frame[1];
			if (memory.ContainsKey(command))
				return memory[command];
			if (command == LOG_READ)
				return log;
			bool known = false;
			for (int i = 0; i < WRITES.GetLength(0); i++)
			{
				if (WRITES[i, 0] == command && memory.ContainsKey(WRITES[i, 1]))
				{
					Array.Copy(frame, 3 + WRITES[i, 3], memory[WRITES[i, 1]], WRITES[i, 2], WRITES[i, 4]);
					known = true;
				}
			}
			if (command == 0xF0)		// arm
				known = armed = true;
			else if (command == 0xF1 && armed && memory.ContainsKey(CONFIG_READ))		// trigger
			{
				log = Run(frame);
				armed = false;
				known = true;
			}
			else if (command == 0xCB)	// clear the log
			{
				log = new byte[1];
				known = true;
			}
			return new byte[] { known ? (byte)0 : ERROR };
		}

		// The run as the valve logs it: the trigger's time stamp and user ID, the number of
		// samples, then a temperature in half degrees C every 30 seconds, rising over the warm-up,
		// then 1 C over the minimum temperature for the minimum time. The configuration's target
		// is the minimum time in minutes * 500 * 1.1, over its first point times two.
		private byte[] Run(byte[] frame)
		{
			byte[] config = memory[CONFIG_READ];
			int minutes = (int)Math.Round(((config[6] << 8) + config[7]) / 1.1) / (2 * config[8]);
			int warmup = config[5] * 2;
			int samples = Math.Min(warmup + minutes * 2, MAX_SAMPLES);
			byte[] run = new byte[7 + samples];
			Array.Copy(frame, 3, run, 0, 6);
			run[6] = (byte)samples;
			for (int i = 0; i < samples; i++)
				run[7 + i] = (byte)(i < warmup ? 50 + (config[2] * 2 - 50) * (i + 1) / warmup : config[2] * 2 + 2);
			return run;
		}
	}
}
