/*
 * Handles one accepted TCP connection as a minimal HTTP exchange. ProcessAsync reads the request
 * line and headers byte by byte, then passes GET and PUT requests to the owning NetworkServer's
 * handlers. Text the handlers emit through the output callback is collected in UserOutput and
 * becomes the response body. The reply is 200 when the handler reports success and 403 otherwise,
 * including for other methods and for parse errors, which are then rethrown to the listener. The
 * socket is closed after every request.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;

namespace Quanotra.Payment.Shell.Communication.Server
{
	public class HttpProcessor
	{
		private readonly TcpClient ClientSocket;
		private readonly NetworkServer NetworkServer;
		private const int BUF_SIZE = 4096;
		/// <summary>
		/// PUT bodies whose declared length is above this limit are rejected before any body bytes
		/// are read.
		/// </summary>
		private static int MaxPutSize = 10485760;
		/// <summary>
		/// Filled by the handlers' writeOutput callbacks and emptied once the reply is written.
		/// </summary>
		private List<string> UserOutput;

		public HttpProcessor(TcpClient clientSocket, NetworkServer networkServer)
		{
			ClientSocket = clientSocket;
			this.NetworkServer = networkServer;
			UserOutput = new List<string>();
		}

		public async Task ProcessAsync(CancellationToken token)
		{
			// Input and output get separate buffered wrappers over the same network stream, so
			// reads and writes do not share a buffer.
			Stream inputStream = new BufferedStream(ClientSocket.GetStream());
			StreamWriter outputStream = new StreamWriter(
				new BufferedStream(ClientSocket.GetStream()));
			try
			{
				var requestParams = ParseRequest(inputStream, token);
				var headers = ReadHeaders(inputStream, token);

				if (!token.IsCancellationRequested)
				{
					bool success = false;
					// Methods other than GET and PUT leave success false and get a 403.
					switch (requestParams.Item1)
					{
						case "GET":
							{
								success = await HandleGETRequest(requestParams.Item2);
								break;
							}

						case "PUT":
							{
								success = await HandlePUTRequest(requestParams.Item2, headers, inputStream, token);
								break;
							}
					}
					WriteResult(outputStream, success);
				}
			}
			catch (Exception)
			{
				WriteResult(outputStream, false);
				// Rethrown after the 403 is written so NetworkServer.Listen can log the error
				// message.
				throw;
			}
			finally
			{
				inputStream.Close();
				ClientSocket.Close();
			}
		}

		private Tuple<string, string> ParseRequest(Stream inputStream, CancellationToken token)
		{
			var requestLine = StreamReadLine(inputStream, token);
			// A request line must split on single spaces into exactly three parts; "GET /api/echo
			// HTTP/1.1" gives method GET and URL "/api/echo".
			string[] tokens = requestLine.Split(' ');
			if (tokens.Length != 3)
			{
				throw new ArgumentException(
					string.Format(CultureInfo.InvariantCulture, "Invalid http request line: {0}", requestLine));
			}
			// Uppercased so "get" is treated like "GET".
			string method = tokens[0].ToUpper();
			string url = tokens[1];

			return new Tuple<string, string>(method, url);
		}

		private Dictionary<string, string> ReadHeaders(Stream inputStream, CancellationToken token)
		{
			Dictionary<string, string> result = new Dictionary<string, string>();

			String line;
			while ((line = StreamReadLine(inputStream, token)) != null)
			{
				// The blank line that ends the headers must be consumed here so the body starts at
				// the next byte of the stream.
				if (line.Equals(""))
				{
					// empty line indicates the end of the http headers.
					break;
				}

				// header lines do not have whitespace, thus we just need to split by ':'
				int separator = line.IndexOf(':');
				if (separator == -1)
				{
					throw new ArgumentException(
						string.Format(CultureInfo.InvariantCulture, "Invalid http header line: {0}", line));
				}
				// "Content-Length:  42" gives name "Content-Length" and value "42" once the
				// leading spaces are skipped; names keep their original case.
				String name = line.Substring(0, separator);
				int pos = separator + 1;
				while ((pos < line.Length) && (line[pos] == ' '))
				{
					// strip any spaces
					pos++;
				}

				string value = line.Substring(pos, line.Length - pos);
				// A repeated header name keeps only its last value.
				result[name] = value;
			}
			return result;
		}

		private async Task<bool> HandleGETRequest(String url)
		{
			Action<string> onOutput = (line) => UserOutput.Add(line);
			return await NetworkServer.HandleGETRequest(url, onOutput);
		}

		private async Task<bool> HandlePUTRequest(string url, Dictionary<string, string> headers, Stream inputStream, CancellationToken token)
		{
			// The dictionary lookup is case-sensitive, so the header must be spelled exactly as
			// written here.
			if (!headers.ContainsKey("Content-Length"))
			{
				throw new ArgumentException("PUT request does not have a Content-Length header");
			}

			// A non-numeric value makes Convert throw, and the exception path replies 403.
			int contentLength = Convert.ToInt32(headers["Content-Length"]);
			if (contentLength > MaxPutSize)
			{
				throw new ArgumentException(
					string.Format(CultureInfo.InvariantCulture, "PUT Content-Length({0}) too big for this simple server", contentLength));
			}
			// A length of zero yields an empty stream, which ExecCommand treats as a body with no
			// command.
			MemoryStream memoryStream = ReadContent(inputStream, contentLength);
			Action<string> onOutput = (line) => UserOutput.Add(line);
			return await NetworkServer.HandlePUTRequest(url, new StreamReader(memoryStream), onOutput);
		}

		private MemoryStream ReadContent(Stream inputStream, int contentLength)
		{
			MemoryStream memoryStream = new MemoryStream();
			byte[] bytes = new byte[BUF_SIZE];
			int bytesToRead = contentLength;
			// see HTTP 1.1 RFC2616 chapter 7.2.1
			while (bytesToRead > 0)
			{
				// Reads at most one buffer at a time and never past the declared length; 10000
				// bytes arrive as 4096, 4096 and 1808 if each read fills its request.
				int bytesRead = inputStream.Read(bytes, 0, Math.Min(BUF_SIZE, bytesToRead));
				if (bytesRead == 0)
				{
					if (bytesToRead == 0)
					{
						break;
					}
					throw new Exception("Client disconnected during put");
				}

				bytesToRead -= bytesRead;
				memoryStream.Write(bytes, 0, bytesRead);
			}

			// Rewound so the handler's StreamReader starts at the first body byte.
			memoryStream.Seek(0, SeekOrigin.Begin);
			return memoryStream;
		}

		private void WriteResult(StreamWriter outputStream, bool success)
		{
			if (success)
			{
				outputStream.Write("HTTP/1.1 200 OK\r\n");
				outputStream.Write("Content-Type: text/html\r\n");
				outputStream.Write("Host: 127.0.0.1\r\n");
			}
			else
			{
				outputStream.Write("HTTP/1.1 403 Forbidden\r\n");
				outputStream.Write("Host: 127.0.0.1\r\n");
			}

			// This header is followed by the blank line that separates headers from the body.
			outputStream.Write("Connection: close");
			outputStream.Write("\r\n\r\n");

			foreach(var line in UserOutput)
			{
				outputStream.WriteLine(line);
			}
			UserOutput.Clear();

			outputStream.Flush();
			// Closing the writer also closes its buffered stream over the socket, so WriteResult
			// can run only once per request.
			outputStream.Close();
		}


		private string StreamReadLine(Stream inputStream, CancellationToken token)
		{
			int next_char;
			string data = "";
			while (!token.IsCancellationRequested)
			{
				// Each byte becomes one char of the same code, so multibyte UTF-8 sequences are
				// not decoded into single characters.
				next_char = inputStream.ReadByte();
				if (next_char == '\n') { break; }
				// Carriage returns are dropped, so lines ending in CRLF and in LF alone read the
				// same.
				if (next_char == '\r') { continue; }
				if (next_char == -1) { throw new IOException("Client disconnected during read"); };
				data += Convert.ToChar(next_char);
			}
			// If the token is cancelled, the characters read so far are returned.
			return data;
		}
	}
}
