// Stand-in for the Quanotra Payment front end: prints every reply that the server PUTs to the
// callback URL. Usage: ClientStub.exe [port] (default 9000); give http://127.0.0.1:<port>/ as
// UserConfig.Url in the commands.
using System;
using System.Threading;

namespace ClientStub
{
	public static class Program
	{
		public static void Main(string[] args)
		{
			int port = args.Length > 0 ? int.Parse(args[0]) : 9000;

			using (var listener = new ClientListener(port))
			{
				listener.Received += body =>
				{
					Console.WriteLine(body);
					Console.WriteLine();
				};

				Console.WriteLine("Listening on {0} (Ctrl-C to quit)", listener.Url);
				Thread.Sleep(Timeout.Infinite);
			}
		}
	}
}
