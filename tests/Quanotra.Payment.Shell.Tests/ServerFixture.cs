/*
 * Runs the shell as a child process and talks to it over HTTP. The constructor starts a
 * PostFinanceServer on a free port and points the exe's config at it. It also starts a
 * ClientListener whose received bodies are parsed into a blocking queue. It then launches the
 * shell with -l and polls until echo answers. Run sends a command to exec and collects its replies
 * through Next, which keeps unmatched replies in Pending for later calls, so replies of different
 * commands may arrive interleaved. Dispose asks the server to shut down, kills it after 30
 * seconds, and deletes the temporary root.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Xml.Linq;
using ClientStub;
using Newtonsoft.Json.Linq;
using PostFinanceStub;

namespace Quanotra.Payment.Shell.Tests
{
	/// <summary>
	/// Starts Quanotra.Payment.Shell.exe -l (HOME and XDG_DATA_HOME in a temporary folder, PostFinanceUrl
	/// of its .config on the PostFinance stand-in) and the client stand-in that collects the replies.
	/// </summary>
	public sealed class ServerFixture : IDisposable
	{
		public readonly string Root = Path.Combine(Path.GetTempPath(), "qps-tests-" + Guid.NewGuid().ToString("N"));
		public readonly PostFinanceServer PostFinance;
		public readonly ClientListener Client;
		public readonly string Route;
		private readonly Process Server;
		/// <summary>
		/// Filled from the listener's Received event; Pending holds replies already taken from this
		/// queue that no Next call has matched yet.
		/// </summary>
		private readonly BlockingCollection<JObject> Replies = new BlockingCollection<JObject>();
		private readonly List<JObject> Pending = new List<JObject>();

		public ServerFixture()
		{
			// Makes WebClient's PUT requests send their body at once instead of first waiting for
			// a 100 Continue answer.
			ServicePointManager.Expect100Continue = false;
			Directory.CreateDirectory(this.Root);

			this.PostFinance = new PostFinanceServer(FreePort(), Path.Combine(this.Root, "postfinance"));
			// Creates the four message-type folders under the postfinance folder before the server
			// starts.
			foreach (var type in new[] { "StatusReport", "Statement", "Bvr", "Notification" })
			{
				Directory.CreateDirectory(Path.Combine(this.Root, "postfinance", type));
			}
			this.PostFinance.Start();

			this.Client = new ClientListener(FreePort());
			this.Client.Received += body => this.Replies.Add(JObject.Parse(body));

			// The exe's own config file is rewritten in place, so the new PostFinanceUrl also
			// applies to later runs started through Start.
			var config = ExePath + ".config";
			var document = XDocument.Load(config);
			document.Root.Element("appSettings").Elements("add").Single(e => (string)e.Attribute("key") == "PostFinanceUrl")
				.SetAttributeValue("value", this.PostFinance.Url);
			document.Save(config);

			this.Server = this.Start("-l");
			this.Server.BeginOutputReadLine();
			// The server writes the port it took into its active config, then answers echo.
			var active = Path.Combine(this.Root, "home", "data", "Quanotra", "Payment", "Active_0.5.config");
			// Any failure retries after 100 ms while i < 300, about 30 seconds; this covers the
			// active config not existing yet, holding no port, or echo not answering. The failure
			// after that propagates out of the constructor.
			for (int i = 0; this.Route == null; i++)
			{
				try
				{
					var route = string.Format("http://127.0.0.1:{0}/Quanotra_Payment/1_0/", JObject.Parse(File.ReadAllText(active))["port"]);
					new WebClient().DownloadString(route + "echo");
					this.Route = route;
				}
				catch (Exception) when (i < 300)
				{
					Thread.Sleep(100);
				}
			}
		}

		public static string ExePath => Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Quanotra.Payment.Shell.exe");

		public string DataPath => Path.Combine(this.Root, "data");

		/// <summary>
		/// Runs the shell with the given arguments in the fixture's home folder.
		/// </summary>
		public Process Start(string arguments)
		{
			// The exe path is quoted so that a base directory containing spaces stays one argument
			// to mono.
			var info = new ProcessStartInfo("mono", "\"" + ExePath + "\" " + arguments)
			{
				UseShellExecute = false,
				RedirectStandardInput = true,
				RedirectStandardOutput = true
			};
			info.EnvironmentVariables["HOME"] = Path.Combine(this.Root, "home");
			info.EnvironmentVariables["XDG_DATA_HOME"] = Path.Combine(this.Root, "home", "data");
			return Process.Start(info);
		}

		/// <summary>
		/// An HTTP error response is returned as its status code instead of thrown; a WebException
		/// without a response, such as a refused connection, still propagates.
		/// </summary>
		public HttpStatusCode Put(string verb, string body)
		{
			using (var client = new WebClient())
			{
				try
				{
					client.UploadString(this.Route + verb, "PUT", body);
					return HttpStatusCode.OK;
				}
				catch (WebException e) when (e.Response is HttpWebResponse response)
				{
					return response.StatusCode;
				}
			}
		}

		public string Get(string verb)
		{
			using (var client = new WebClient())
			{
				return client.DownloadString(this.Route + verb);
			}
		}

		public JObject Command(string type, string issuer, object fields = null, string url = null)
		{
			var command = new JObject
			{
				["Type"] = type,
				["Identification"] = Guid.NewGuid(),
				["UserConfig"] = new JObject { ["Language"] = "En", ["Issuer"] = issuer, ["Url"] = url ?? this.Client.Url + "replies", ["DataPath"] = this.DataPath }
			};
			if (fields != null)
			{
				command.Merge(JObject.FromObject(fields));
			}
			return command;
		}

		/// <summary>
		/// Sends the command to exec and returns its replies up to Completed or Error.
		/// </summary>
		public List<JObject> Run(string type, string issuer, object fields = null, string url = null)
		{
			var command = this.Command(type, issuer, fields, url);
			if (this.Put("exec", command.ToString()) != HttpStatusCode.OK)
			{
				throw new InvalidOperationException(type + " refused");
			}
			var id = (string)command["Identification"];
			var replies = new List<JObject>();
			while (true)
			{
				// Flux replies never match here, so they stay in Pending for a later Next with
				// another filter.
				var reply = this.Next(r => (string)r["CommandId"] == id && (string)r["Type"] != "Flux");
				replies.Add(reply);
				if ((string)reply["Type"] == "Completed" || (string)reply["Type"] == "Error")
				{
					return replies;
				}
			}
		}

		/// <summary>
		/// The next reply that matches, keeping the others for later calls.
		/// </summary>
		public JObject Next(Func<JObject, bool> match)
		{
			var found = this.Pending.FirstOrDefault(match);
			while (found == null)
			{
				// The 60-second limit applies to each reply awaited, not to the whole search.
				if (!this.Replies.TryTake(out var reply, TimeSpan.FromSeconds(60)))
				{
					throw new TimeoutException("No reply");
				}
				this.Pending.Add(reply);
				// Only the newly taken reply needs testing, because everything already in Pending
				// failed the match before the loop.
				found = match(reply) ? reply : null;
			}
			this.Pending.Remove(found);
			return found;
		}

		public void Dispose()
		{
			try
			{
				this.Get("shutdown");
			}
			catch (WebException)
			{
			}
			if (!this.Server.WaitForExit(30000))
			{
				this.Server.Kill();
			}
			this.Client.Dispose();
			this.PostFinance.Dispose();
			Directory.Delete(this.Root, true);
		}

		/// <summary>
		/// Binding to port 0 lets the OS pick an unused loopback port; the listener is stopped so
		/// that the caller can bind that port itself.
		/// </summary>
		private static int FreePort()
		{
			var listener = new TcpListener(IPAddress.Loopback, 0);
			listener.Start();
			int port = ((IPEndPoint)listener.LocalEndpoint).Port;
			listener.Stop();
			return port;
		}
	}
}
