// Stand-in for the PostFinance e-finance "software interface" (https://www.postfinance.ch/ap/ba/ef/fsw/)
// that 024_QuanotraPaymentTransmissionImple talks to: form POSTs answered with
// <RESPONSE><HEADER><ERROR_NUMB/><ERROR_MSG/></HEADER><DATA/></RESPONSE> in UTF-8.
// ERROR_NUMB: 0 ok, 4 processing error, 5 session unknown or expired, 6 wrong passcode.
//
// Passcode rule: login A answers an 8-digit CHALLENGE; the right passcode is the challenge's
// digits in reverse order (challenge 12345678 -> passcode 87654321).
// Mobile login: login B with only p_sess_temp_id waits until the login is approved, which happens
// MobileApprovalDelay after login A; when that is longer than MobileHoldLimit, it answers after
// MobileHoldLimit without SESS_ID (not approved). Temporary sessions expire after 5 minutes,
// sessions after 30 idle minutes.
// Files: <data>/<type>/ holds the files offered for type StatusReport, Statement, Bvr or
// Notification; an acknowledged file moves to <data>/<type>/archive/, which is listed when
// p_archiv=1. Uploads are kept in <data>/uploads/ when they are a pain.001 XML
// (Document/CstmrCdtTrfInitn), else refused with 4.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Xml.Linq;

namespace PostFinanceStub
{
	public sealed class PostFinanceServer : IDisposable
	{
		private static readonly TimeSpan TempSessionLifetime = TimeSpan.FromMinutes(5);
		private static readonly TimeSpan SessionIdleLifetime = TimeSpan.FromMinutes(30);

		private readonly HttpListener Listener = new HttpListener();
		private readonly string DataFolder;
		private readonly Random Random = new Random();
		private readonly ConcurrentDictionary<string, TempSession> TempSessions = new ConcurrentDictionary<string, TempSession>();
		private readonly ConcurrentDictionary<string, DateTime> Sessions = new ConcurrentDictionary<string, DateTime>();
		private readonly ConcurrentDictionary<string, string> FileIds = new ConcurrentDictionary<string, string>();
		private int NextFileId;

		public PostFinanceServer(int port, string dataFolder)
		{
			this.DataFolder = dataFolder;
			this.Url = string.Format("http://127.0.0.1:{0}/ap/ba/ef/fsw/", port);
			this.MobileApprovalDelay = TimeSpan.FromSeconds(5);
			this.MobileHoldLimit = TimeSpan.FromSeconds(55);
			this.Listener.Prefixes.Add(this.Url);
		}

		public string Url { get; }

		public TimeSpan MobileApprovalDelay { get; set; }

		public TimeSpan MobileHoldLimit { get; set; }

		public void Start()
		{
			this.Listener.Start();
			new Thread(this.Serve) { IsBackground = true }.Start();
		}

		public void Dispose()
		{
			this.Listener.Close();
		}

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

				ThreadPool.QueueUserWorkItem(_ => this.Handle(context));
			}
		}

		private void Handle(HttpListenerContext context)
		{
			try
			{
				var body = new MemoryStream();
				context.Request.InputStream.CopyTo(body);
				var form = ParseForm(context.Request.ContentType ?? "", body.ToArray());
				var operation = context.Request.Url.AbsolutePath.Substring(context.Request.Url.AbsolutePath.IndexOf("/fsw/", StringComparison.Ordinal) + 5);
				Console.WriteLine("{0} {1}", operation, string.Join(" ", form.Keys));

				XElement response;
				switch (operation)
				{
					case "onl_kdl_sess.sw_login_a": response = this.LoginA(form); break;
					case "onl_kdl_sess.sw_login_b": response = this.LoginB(form); break;
					case "onl_kdl_file.sw_file_list_get": response = this.WithSession(form, () => this.FileList(form)); break;
					case "cgi/sw_file_dwld": response = this.WithSession(form, () => this.Download(form)); break;
					case "onl_kdl_file.sw_file_ack": response = this.WithSession(form, () => this.Ack(form)); break;
					case "cgi/upldsoftw_2": response = this.WithSession(form, () => this.Upload(form)); break;
					case "onl_kdl_sess.sw_logout": response = this.WithSession(form, () => this.Logout(form)); break;
					default:
						context.Response.StatusCode = 404;
						context.Response.Close();
						return;
				}

				var bytes = Encoding.UTF8.GetBytes(new XDeclaration("1.0", "UTF-8", null) + "\n" + response.ToString(SaveOptions.DisableFormatting));
				context.Response.ContentType = "text/xml; charset=UTF-8";
				context.Response.ContentLength64 = bytes.Length;
				context.Response.OutputStream.Write(bytes, 0, bytes.Length);
				context.Response.Close();
			}
			catch (Exception e)
			{
				Console.WriteLine(e);
				try
				{
					context.Response.StatusCode = 500;
					context.Response.Close();
				}
				catch (Exception)
				{
				}
			}
		}

		private XElement LoginA(Dictionary<string, string> form)
		{
			if (Value(form, "p_etn_nr") == "" || Value(form, "p_passw") == "")
			{
				return Answer(4, "E-finance number and password are required");
			}

			var tempSession = new TempSession { Created = DateTime.UtcNow, Mobile = Value(form, "p_log_ver") == "MobileSignature" };
			var tempId = this.NewId();
			if (tempSession.Mobile)
			{
				this.TempSessions[tempId] = tempSession;
				return Answer(0, "", new XElement("SESS_TEMP_ID", tempId));
			}

			lock (this.Random)
			{
				tempSession.Challenge = this.Random.Next(10000000, 100000000).ToString();
			}
			this.TempSessions[tempId] = tempSession;
			return Answer(0, "", new XElement("CHALLENGE", tempSession.Challenge), new XElement("SESS_TEMP_ID", tempId));
		}

		private XElement LoginB(Dictionary<string, string> form)
		{
			TempSession tempSession;
			var tempId = Value(form, "p_sess_temp_id");
			if (!this.TempSessions.TryGetValue(tempId, out tempSession) || DateTime.UtcNow - tempSession.Created > TempSessionLifetime)
			{
				return Answer(5, "Unknown or expired temporary session");
			}

			if (tempSession.Mobile)
			{
				var wait = tempSession.Created + this.MobileApprovalDelay - DateTime.UtcNow;
				if (wait > this.MobileHoldLimit)
				{
					Thread.Sleep(this.MobileHoldLimit);
					return Answer(0, "");
				}
				if (wait > TimeSpan.Zero)
				{
					Thread.Sleep(wait);
				}
			}
			else if (Value(form, "p_passcode") != new string(tempSession.Challenge.Reverse().ToArray()))
			{
				return Answer(6, "Incorrect passcode");
			}

			this.TempSessions.TryRemove(tempId, out tempSession);
			var sessionId = this.NewId();
			this.Sessions[sessionId] = DateTime.UtcNow;
			return Answer(0, "", new XElement("SESS_ID", sessionId));
		}

		private XElement WithSession(Dictionary<string, string> form, Func<XElement> operation)
		{
			DateTime lastUse;
			var sessionId = Value(form, "p_sess_id");
			if (!this.Sessions.TryGetValue(sessionId, out lastUse) || DateTime.UtcNow - lastUse > SessionIdleLifetime)
			{
				return Answer(5, "Unknown or expired session");
			}

			this.Sessions[sessionId] = DateTime.UtcNow;
			return operation();
		}

		private XElement FileList(Dictionary<string, string> form)
		{
			var type = Value(form, "p_file_typ");
			if (!new[] { "StatusReport", "Statement", "Bvr", "Notification" }.Contains(type))
			{
				return Answer(4, "Unknown file type " + type);
			}

			var folder = Path.Combine(this.DataFolder, type);
			if (Value(form, "p_archiv") == "1")
			{
				folder = Path.Combine(folder, "archive");
			}

			var files = Directory.Exists(folder) ? Directory.GetFiles(folder).OrderBy(f => f, StringComparer.Ordinal) : Enumerable.Empty<string>();
			return Answer(0, "", files.Select(path => new XElement("FILE",
				new XElement("FILE_ID", this.GetFileId(path)),
				new XElement("FILE_NAME", Path.GetFileName(path)))).ToArray());
		}

		private XElement Download(Dictionary<string, string> form)
		{
			string path;
			if (!this.FileIds.TryGetValue(Value(form, "p_file_id"), out path) || !File.Exists(path))
			{
				return Answer(4, "Unknown file id");
			}

			return Answer(0, "", new XElement("FILE_CONTENT", Convert.ToBase64String(File.ReadAllBytes(path))));
		}

		private XElement Ack(Dictionary<string, string> form)
		{
			string path;
			var fileId = Value(form, "p_file_id");
			if (!this.FileIds.TryGetValue(fileId, out path) || !File.Exists(path))
			{
				return Answer(4, "Unknown file id");
			}

			var folder = Path.GetDirectoryName(path);
			if (Path.GetFileName(folder) != "archive")
			{
				var archived = Path.Combine(folder, "archive", Path.GetFileName(path));
				Directory.CreateDirectory(Path.GetDirectoryName(archived));
				File.Move(path, archived);
				this.FileIds[fileId] = archived;
			}

			return Answer(0, "");
		}

		private XElement Upload(Dictionary<string, string> form)
		{
			var fileName = Path.GetFileName(Value(form, "p_file_name"));
			try
			{
				var root = XDocument.Parse(Value(form, "p_file")).Root;
				if (root.Name.LocalName != "Document" || !root.Elements().Any(e => e.Name.LocalName == "CstmrCdtTrfInitn"))
				{
					return Answer(4, "The file is not a pain.001 credit transfer initiation");
				}
			}
			catch (Exception)
			{
				return Answer(4, "The file is not XML");
			}

			if (fileName == "")
			{
				return Answer(4, "Missing file name");
			}

			var folder = Path.Combine(this.DataFolder, "uploads");
			Directory.CreateDirectory(folder);
			File.WriteAllText(Path.Combine(folder, fileName), Value(form, "p_file"), new UTF8Encoding(false));
			return Answer(0, "");
		}

		private XElement Logout(Dictionary<string, string> form)
		{
			DateTime lastUse;
			this.Sessions.TryRemove(Value(form, "p_sess_id"), out lastUse);
			return Answer(0, "");
		}

		private string GetFileId(string path)
		{
			var existing = this.FileIds.FirstOrDefault(item => item.Value == path).Key;
			if (existing != null)
			{
				return existing;
			}

			var fileId = Interlocked.Increment(ref this.NextFileId).ToString("D8");
			this.FileIds[fileId] = path;
			return fileId;
		}

		private string NewId()
		{
			return Guid.NewGuid().ToString("N").ToUpperInvariant();
		}

		private static XElement Answer(int status, string message, params XElement[] data)
		{
			return new XElement("RESPONSE",
				new XElement("HEADER", new XElement("ERROR_NUMB", status), new XElement("ERROR_MSG", message)),
				new XElement("DATA", data));
		}

		private static string Value(Dictionary<string, string> form, string name)
		{
			string value;
			return form.TryGetValue(name, out value) ? value : "";
		}

		/// <summary>
		/// Reads an urlencoded or a multipart/form-data body into name/value pairs (UTF-8).
		/// </summary>
		private static Dictionary<string, string> ParseForm(string contentType, byte[] body)
		{
			var form = new Dictionary<string, string>();
			var boundaryAt = contentType.IndexOf("boundary=", StringComparison.OrdinalIgnoreCase);

			if (boundaryAt < 0)
			{
				foreach (var pair in Encoding.UTF8.GetString(body).Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries))
				{
					var parts = pair.Split(new[] { '=' }, 2);
					form[Uri.UnescapeDataString(parts[0].Replace('+', ' '))] = parts.Length > 1 ? Uri.UnescapeDataString(parts[1].Replace('+', ' ')) : "";
				}

				return form;
			}

			// Latin-1 keeps one character per byte, so the parts are cut on bytes and decoded as UTF-8.
			var latin1 = Encoding.GetEncoding("ISO-8859-1");
			var boundary = "--" + contentType.Substring(boundaryAt + 9).Trim('"');
			foreach (var part in latin1.GetString(body).Split(new[] { boundary }, StringSplitOptions.None).Skip(1))
			{
				var headerEnd = part.IndexOf("\r\n\r\n", StringComparison.Ordinal);
				if (headerEnd < 0)
				{
					continue;
				}

				var headers = part.Substring(0, headerEnd);
				var nameAt = headers.IndexOf("name=\"", StringComparison.Ordinal) + 6;
				var name = headers.Substring(nameAt, headers.IndexOf('"', nameAt) - nameAt);
				var content = part.Substring(headerEnd + 4);
				if (content.EndsWith("\r\n", StringComparison.Ordinal))
				{
					content = content.Substring(0, content.Length - 2);
				}

				form[name] = Encoding.UTF8.GetString(latin1.GetBytes(content));
			}

			return form;
		}

		private sealed class TempSession
		{
			public DateTime Created;
			public bool Mobile;
			public string Challenge;
		}
	}
}
