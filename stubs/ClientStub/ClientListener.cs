// Stand-in for the Quanotra Payment front end (the client that sends commands to the server):
// listens on 127.0.0.1 for the replies that the server PUTs to a command's UserConfig.Url,
// answers 200 to each and hands the body on.
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;

namespace ClientStub
{
	public sealed class ClientListener : IDisposable
	{
		private readonly HttpListener Listener = new HttpListener();

		/// <summary>
		/// Raised with the body of every request received.
		/// </summary>
		public event Action<string> Received;

		public ClientListener(int port)
		{
			this.Url = string.Format("http://127.0.0.1:{0}/", port);
			this.Listener.Prefixes.Add(this.Url);
			this.Listener.Start();
			new Thread(this.Serve) { IsBackground = true }.Start();
		}

		/// <summary>
		/// The URL to give as UserConfig.Url (any path under it is accepted).
		/// </summary>
		public string Url { get; }

		private void Serve()
		{
			while (this.Listener.IsListening)
			{
				HttpListenerContext context;
				try
				{
					context = this.Listener.GetContext();
				}
				catch (Exception)
				{
					return;
				}

				string body;
				using (var reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
				{
					body = reader.ReadToEnd();
				}

				context.Response.StatusCode = 200;
				context.Response.Close();

				this.Received?.Invoke(body);
			}
		}

		public void Dispose()
		{
			this.Listener.Close();
		}
	}
}
