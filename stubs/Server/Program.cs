// Stand-in for the game's servers (reception, game world, REST): the program; `--udp HOST:PORT --http PREFIX --message FILE`.
using System;
using System.Net;
using System.Threading;

namespace Server
{
	public static class Program
	{
		public static int Main(string[] args)
		{
			string strUdp = "127.0.0.1:5055";
			string strHttp = "http://127.0.0.1:8080";
			string strMessage = null;
			for (int i = 0; i + 1 < args.Length; i += 2)
			{
				if (args[i] == "--udp")
					strUdp = args[i + 1];
				else if (args[i] == "--http")
					strHttp = args[i + 1];
				else if (args[i] == "--message")
					strMessage = args[i + 1];
				else
				{
					Console.Error.WriteLine("usage: Server [--udp 127.0.0.1:5055] [--http http://127.0.0.1:8080] [--message FILE]");
					return 2;
				}
			}
			ServerApp app = new ServerApp(IPEndPoint.Parse(strUdp), strHttp, strMessage);
			Console.WriteLine("Server: UDP " + strUdp + ", REST " + strHttp);
			Thread.Sleep(Timeout.Infinite);
			return 0;
		}
	}
}
