/*
 * Sends each service response to its target URL as JSON and keeps a console and in-memory log of
 * the traffic. When message display is on, ResponseSender first logs a one-line summary chosen by
 * the response's kind. It then posts the response through the provided INetworkClient and blocks
 * until the status code comes back, reporting non-OK codes, cancellations and failures on the
 * console instead of throwing. NetworkLogger is a lazily created single instance. It echoes each
 * line to the console and keeps a timestamped copy that the backend's logs route returns as HTML.
 */
using Quanotra.Payment.Api.Responses.Types;
using Quanotra.Payment.Base;
using Quanotra.Payment.Base.Network;
using Quanotra.Payment.Base.Utils;
using Quanotra.Payment.Api.Responses;
using System;
using System.Globalization;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using Quanotra.Payment.Api;

namespace Quanotra.Payment.Shell.Backend
{
	public class ResponseSender
	{
		private readonly INetworkClient Client;

		public ResponseSender()
		{
			Client = InterfaceProvider.Provide<INetworkClient>();
		}

		public void Send(IApiResponse apiResponse)
		{
			IResponse response = apiResponse.Response;
			string url = apiResponse.Url;

			if (ProgramOptions.Instance.ShowMessages)
			{
				// Checks run in the order event, error, warning, flux; a response matching none of
				// them is logged by its Type.
				if (response is IEventResponse)
				{
					NetworkLogger.Instance.WriteLine(string.Format(CultureInfo.InvariantCulture, "\nSENDING: event {0}", (response as IEventResponse).Event.Type.ToString()));
				}
				else if (response is IErrorResponse)
				{
					NetworkLogger.Instance.WriteLine(string.Format(CultureInfo.InvariantCulture, "\nSENDING: error {0}", (response as IErrorResponse).Code.ToString()));
				}
				else if (response is IWarningResponse)
				{
					NetworkLogger.Instance.WriteLine(string.Format(CultureInfo.InvariantCulture, "\nSENDING: warning {0}", (response as IWarningResponse).Code.ToString()));
				}
				else if (response is IFluxResponse)
				{
					// A flux event without a command is logged as an unsubscription.
					if ((response as IFluxResponse).FluxEvent.Command == null)
					{
						NetworkLogger.Instance.WriteLine(string.Format(CultureInfo.InvariantCulture, "\nSENDING: unsubscription flux"));
					}
					else
					{
						NetworkLogger.Instance.WriteLine(string.Format(CultureInfo.InvariantCulture, "\nSENDING: flux for {0}", (response as IFluxResponse).FluxEvent.Command.Type.ToString()));
					}
				}
				else
				{
					NetworkLogger.Instance.WriteLine(string.Format(CultureInfo.InvariantCulture, "\nSENDING: {0}", response.Type.ToString()));
				}
			}

			Task<HttpStatusCode> sendTask;

			// Blocking responses are tied to the program lifetime token so shutdown can cancel
			// them; others get no token and a different last argument.
			if (apiResponse.Blocking)
			{
				sendTask = Client.SendJsonAsync(url, response, ProgramLifetimeManager.Instance.GetToken(), -1);
			}
			else
			{
				sendTask = Client.SendJsonAsync(url, response, CancellationToken.None, 0);
			}

			try
			{
				// Result blocks the calling thread, so the Rx Do callback in BackendServer waits
				// for each send before handling the next response; failures surface wrapped in
				// AggregateException.
				var result = sendTask.Result;
				if (ProgramOptions.Instance.ShowMessages)
				{
					NetworkLogger.Instance.WriteLine(string.Format(CultureInfo.InvariantCulture, "Rec http code {0}\n", result.ToString()));
				}

				// A non-OK status is only reported; the response is not retried.
				if (result != HttpStatusCode.OK)
				{
					Console.WriteLine("A bad http status code has been received from url {0}: {1}", url, result.ToString());
				}
			}
			catch (AggregateException e)
			{
				if (ProgramOptions.Instance.ShowMessages)
				{
					NetworkLogger.Instance.WriteLine(string.Format(CultureInfo.InvariantCulture, "Error sending {0}\n", e.InnerException?.Message));
				}
				// The task status separates a cancelled send, such as the lifetime token firing,
				// from a faulted one; other statuses print nothing.
				switch (sendTask.Status)
				{
					case TaskStatus.Canceled:
						Console.WriteLine("Aborted connection to url {0}", url);
						break;

					case TaskStatus.Faulted:
						Console.WriteLine("Could not send message to the specified url: {0}.{1}  - Reason: {2}", url, Environment.NewLine, e.InnerException?.Message);
						break;
				}
			}
		}
	}

	internal class NetworkLogger
	{
		static NetworkLogger instance = null;

		/// <summary>
		/// Created on first access and shared by every caller afterwards.
		/// </summary>
		public static NetworkLogger Instance
		{
			get
			{
				if (instance == null)
				{
					instance = new NetworkLogger();
				}
				return instance;
			}
		}

		private readonly System.Collections.Generic.List<string> Logs;
		public void WriteLine(string line)
		{
			Console.WriteLine(line);
			// Stored with a 12-hour clock stamp, for example "[03:14:07.25] Sending http code OK".
			Logs.Add(string.Format(CultureInfo.InvariantCulture, "[{0}] {1}", DateTime.Now.ToString("hh:mm:ss.ff", CultureInfo.InvariantCulture), line));
		}

		public string GetLogs()
		{
			// Each entry is HTML-encoded before joining, so logged JSON or angle brackets show as
			// text when rendered, with entries separated by blank lines.
			return string.Join("<br/><br/>", Logs.ConvertAll(log => WebUtility.HtmlEncode(log)));
		}

		private NetworkLogger()
		{
			Logs = new System.Collections.Generic.List<string>();
		}
		~NetworkLogger()
		{
			Logs.Clear();
		}
	}
}
