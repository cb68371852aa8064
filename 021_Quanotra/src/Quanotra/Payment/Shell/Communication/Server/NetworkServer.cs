/*
 * Provides the listening side of the local HTTP server and its typed startup errors. The
 * constructor binds a TcpListener at once with exclusive address use, so a port already taken is
 * reported as NetworkServerException with PortUnavailable. Listen accepts one client at a time and
 * runs an HttpProcessor to completion before accepting the next. Subclasses supply the GET and PUT
 * handlers that the processor calls.
 */
using System;
using System.Globalization;
using System.IO;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;

namespace Quanotra.Payment.Shell.Communication.Server
{
	public abstract class NetworkServer
	{
		private const int AddressAlreadyInUse = 10048;

		private readonly TcpListener Listener;

		public NetworkServer(String host, int port)
		{
			// Only the exact string "localhost" is mapped to the loopback literal; other host
			// names fail in IPAddress.Parse and surface with the Unknown code.
			if (host == "localhost")
			{
				host = "127.0.0.1";
			}

			try
			{
				Listener = new TcpListener(System.Net.IPAddress.Parse(host), port);
				Listener.ExclusiveAddressUse = true;
				Listener.Start();
			}
			catch (SocketException e)
			{
				// The socket error code is compared with the address-in-use constant to pick
				// PortUnavailable.
				if (e.ErrorCode == AddressAlreadyInUse)
				{
					throw new NetworkServerException(e.Message, NetworkServerErrorCodes.PortUnavailable, e);
				}
				throw new NetworkServerException(e.Message, NetworkServerErrorCodes.Unknown, e);
			}
			catch (Exception e)
			{
				throw new NetworkServerException(e.Message, NetworkServerErrorCodes.Unknown, e);
			}

		}

		/// <summary>
		/// Returns true if the URL was handled; false makes the processor reply 403.
		/// </summary>
		public abstract Task<bool> HandleGETRequest(String url, Action<string> writeOutput);

		public abstract Task<bool> HandlePUTRequest(String url, StreamReader inputData, Action<string> writeOutput);

		public async Task Listen(CancellationToken token)
		{
			try
			{
				// The token is checked only between connections; AcceptTcpClientAsync is not given
				// the token, so a pending accept keeps waiting.
				while (!token.IsCancellationRequested)
				{
					var client = await Listener.AcceptTcpClientAsync().ConfigureAwait(false);
					try
					{
						HttpProcessor processor = new HttpProcessor(client, this);
						await processor.ProcessAsync(token).ConfigureAwait(false);
					}
					catch (Exception e)
					{
						Console.WriteLine(
							string.Format(CultureInfo.InvariantCulture, "The request could not be processed because of the following error: {0}", e.Message));
					}
				}
				// Stops the listener once cancellation ends the loop normally.
				Listener.Stop();
			}
			catch (Exception e)
			{
				Console.WriteLine(
					string.Format(CultureInfo.InvariantCulture, "The server encountered the following error: {0}", e.Message));
			}
		}
	}

	public enum NetworkServerErrorCodes
	{
		Unknown = -1,
		PortUnavailable = 32
	}

	public class NetworkServerException : Exception
	{
		/// <summary>
		/// Set once in the constructor so callers can tell a taken port from other failures.
		/// </summary>
		public NetworkServerErrorCodes ErrorCode { get; }

		public NetworkServerException(
			string message,
			NetworkServerErrorCodes errorCode,
			Exception innerException = null) : base(message, innerException)
		{
			ErrorCode = errorCode;
		}
	}
}
