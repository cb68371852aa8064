// Stand-in for the PostFinance e-finance server: starts PostFinanceServer (rules at the top of
// PostFinanceServer.cs). Usage: PostFinanceStub.exe [port] [data folder] [mobile approval seconds]
// (defaults 18080, ./postfinance-data, 5); set the appSettings key PostFinanceUrl of the server's
// .config to http://127.0.0.1:<port>/ap/ba/ef/fsw/.
using System;
using System.IO;
using System.Threading;

namespace PostFinanceStub
{
	public static class Program
	{
		public static void Main(string[] args)
		{
			int port = args.Length > 0 ? int.Parse(args[0]) : 18080;
			string dataFolder = Path.GetFullPath(args.Length > 1 ? args[1] : "postfinance-data");

			using (var server = new PostFinanceServer(port, dataFolder))
			{
				if (args.Length > 2)
				{
					server.MobileApprovalDelay = TimeSpan.FromSeconds(double.Parse(args[2]));
				}

				foreach (var type in new[] { "StatusReport", "Statement", "Bvr", "Notification" })
				{
					Directory.CreateDirectory(Path.Combine(dataFolder, type));
				}

				server.Start();
				Console.WriteLine("PostFinance stand-in on {0}, data in {1} (Ctrl-C to quit)", server.Url, dataFolder);
				Thread.Sleep(Timeout.Infinite);
			}
		}
	}
}
