/*
 * Exposes the payment service over a small local HTTP server and forwards the service's responses
 * to their URLs. BackendModule binds the configured host and port, maps GET routes for shutdown,
 * status echo and logs, and maps the PUT exec route to JSON commands. BackendServer wraps the
 * service that the factory creates. It relays every response the service emits through
 * ResponseSender, and it restarts an inactivity timer on each dispatched command. When that timer
 * elapses the service is terminated, and once the response stream completes the program is told to
 * exit.
 */
using System.Threading.Tasks;
using System;
using Quanotra.Payment.Api.Commands;
using Quanotra.Payment.Base;
using Quanotra.Payment.Base.Network;
using Quanotra.Payment.Api;
using Quanotra.Payment.Api.Responses;
using Quanotra.Payment.Base.Utils;
using Quanotra.Payment.Shell.Communication.Server;
using Newtonsoft.Json;
using System.Globalization;
using Quanotra.Payment.Shell.Config;
using System.Timers;
using System.Reactive.Linq;
using Quanotra.Payment.Api.Responses.Types;

namespace Quanotra.Payment.Shell.Backend
{
	/// <summary>
	/// Owns the service instance and the inactivity timer; the timer is armed in the constructor,
	/// so the countdown starts before any command arrives.
	/// </summary>
	public class BackendServer : IDisposable
	{
		/// <summary>
		/// Interval comes from the active config's ShutdownTimeout; System.Timers.Timer reads it as
		/// milliseconds.
		/// </summary>
		private Timer ShutdownTimer;
		private readonly IService Service;
		private readonly ResponseSender ResponseSender;

		public BackendServer()
		{
			ResponseSender = new ResponseSender();
			IServiceFactory factory = InterfaceProvider.Provide<IServiceFactory>();

			Service = factory.Create();
			InitTimer();
		}

		public async Task Start()
		{
			// SelectMany flattens the per-issuer response streams into one, Do sends each response
			// as it arrives, and LastOrDefaultAsync waits until every stream has completed.
			await Service.GetResponses().SelectMany(issuerResponses =>
				issuerResponses.Do(response => ResponseSender.Send(response))).LastOrDefaultAsync();

			// Reached only after the service's response stream ends, so terminating the service
			// ends the process.
			ProgramLifetimeManager.Instance.Exit();
		}

		public void Dispose()
		{
			Service.Dispose();
		}

		public async Task DispatchCommand(ICommand command)
		{
			// Stop followed by Start resets the countdown, so the timer only fires after a full
			// timeout with no commands.
			ShutdownTimer.Stop();
			ShutdownTimer.Start();

			await Service.SendCommand(command);
		}

		public async Task Shutdown()
		{
			await Service.Terminate();
		}

		private void InitTimer()
		{
			if (ShutdownTimer == null)
			{
				ServerConfig config = ServerConfigManager.Instance.GetActiveConfig();
				ShutdownTimer = new Timer(config.ShutdownTimeout);
				// Elapsed runs on a thread-pool thread, apart from any request being handled.
				ShutdownTimer.Elapsed += (source, e) =>
				{
					Console.WriteLine(
						"The server lifetime timeout has expired because no commands have been received. The server will quit.");
					Shutdown().ConfigureAwait(false);
				};
				ShutdownTimer.Start();
			}
		}
	}

	internal class BackendModule : NetworkServer
	{
		private readonly BackendServer Server;

		public BackendModule(ServerConfig config) : base(config.Host, config.Port)
		{
			Server = new BackendServer();
			// Start is not awaited, so response forwarding keeps running in the background for the
			// module's lifetime.
			Server.Start().ConfigureAwait(false);
		}

		public override async Task<bool> HandleGETRequest(String url, Action<String> writeOutput)
		{
			ServerConfig serverConfig = ServerConfigManager.Instance.GetActiveConfig();
			// Each route is compared for exact string equality with the config's relative route,
			// so query strings or trailing slashes do not match.
			if (url == serverConfig.GetRelativeRoute(serverConfig.ShutdownVerb))
			{
				await Shutdown();
				return true;
			}
			else if (url == serverConfig.GetRelativeRoute("echo"))
			{
				writeOutput("Gardemex Payment - Status: running");

				return true;
			}
			else if (url == serverConfig.GetRelativeRoute("logs"))
			{
				// The logs route counts as handled even when message display is off; it then
				// returns an empty body with status 200.
				if (ProgramOptions.Instance.ShowMessages)
				{
					writeOutput(NetworkLogger.Instance.GetLogs());
				}

				return true;
			}

			// An unmatched URL returns false, which HttpProcessor turns into a 403 reply.
			return false;
		}

		public override async Task<bool> HandlePUTRequest(String url, System.IO.StreamReader inputData, Action<String> writeOutput)
		{
			ServerConfig serverConfig = ServerConfigManager.Instance.GetActiveConfig();
			if (url == serverConfig.GetRelativeRoute(serverConfig.ExecVerb))
			{
				return await ExecCommand(inputData.ReadToEnd());
			}
			return false;
		}

		public async Task Shutdown()
		{
			await Server.Shutdown().ConfigureAwait(false);
			Server.Dispose();
		}

		private async Task<bool> ExecCommand(string data)
		{
			ICommand command = null;
			// An empty or null body skips parsing, so command stays null and is passed to
			// DispatchCommand unchanged.
			if (!string.IsNullOrEmpty(data))
			{
				try
				{
					ICommandFactory factory = InterfaceProvider.Provide<ICommandFactory>();
					command = factory.CreateFromJson(data);
					if (ProgramOptions.Instance.ShowMessages)
					{
						NetworkLogger.Instance.WriteLine(string.Format(CultureInfo.InvariantCulture, "\nRECEIVED: {0}", command.Type.ToString()));
					}
				}
				catch (Exception e)
				{
					if (ProgramOptions.Instance.ShowMessages)
					{
						NetworkLogger.Instance.WriteLine("Could not parse the received command (either incorrect or unsupported):");
						NetworkLogger.Instance.WriteLine(data);
						NetworkLogger.Instance.WriteLine("Error:");
						NetworkLogger.Instance.WriteLine(e.Message);
					}
					// A parse failure returns false without dispatching, so the inactivity timer
					// is not reset.
					return false;
				}
			}
			try
			{
				await Server.DispatchCommand(command);
				if (ProgramOptions.Instance.ShowMessages)
				{
					NetworkLogger.Instance.WriteLine("Sending http code OK");
				}
				return true;
			}
			catch (Exception)
			{
				if (ProgramOptions.Instance.ShowMessages)
				{
					NetworkLogger.Instance.WriteLine("Could not dispatch the received command:");
					NetworkLogger.Instance.WriteLine(data);
				}
				return false;
			}
		}
	}
}
