using Quanotra.Payment.Api;
using Quanotra.Payment.Base;
using Quanotra.Payment.Base.Core;
using Quanotra.Payment.Base.Network;
using Quanotra.Payment.Shell.Backend;
using Quanotra.Payment.Shell.Communication.Messages;
using Quanotra.Payment.Shell.Config;
using NDesk.Options;
using Mono.Options;
using System;
using System.Globalization;
using System.Net;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;

namespace Quanotra.Payment.Shell
{
	/// <summary>
	/// Defines the entry point of the shell.
	/// </summary>
	class Program
	{
		#region kernel32 imports
		[DllImport("kernel32.dll")]
		private static extern IntPtr GetConsoleWindow();

		[DllImport("user32.dll")]
		private static extern bool ShowWindow(IntPtr hWnd, int nCmdShow);
		#endregion


		private static OptionSet Options;
		private static bool MustLaunch;
		private static bool Launched;
		private static string AnnounceUrl;


		private static void Main(string[] args)
		{
			AppInitializer.Instance.Initialize();

			ProcessCommandLineOptions(args);
			Launch();
			Announce();
			RunServer().Wait();
		}


		private static void ProcessCommandLineOptions(string[] args)
		{
			Program.Options = new OptionSet()
			{
				{ "m|messages", "Shows the incoming and outcoming network messages", ShowMessages },
				{ "a|announce=", "Announces the server listening routes", SetAnnounce },
				{ "d|debug", "Starts a debugging session", StartDebug },
				{ "h|help", "Shows the help", Help },
				{ "l|launch", "Launches the server", SetLaunch },
				{ "s|silent", "Hides the console window", HideConsole },
				{ "v|version", "Shows the version of the application", Version }
			};

			Program.Options.Parse(args);
		}


		private static void Help(string help)
		{
			Console.WriteLine("Usage:");
			Console.WriteLine("  Quanotra.Payment.Shell.exe [OPTIONS]*");
			Console.WriteLine();
			Console.WriteLine("Options:                    ");
			Console.WriteLine("-a,--announce <url>      Announces the server listening routes to the url (e.g. http://myurl:30/anc)");
			Console.WriteLine("-d,--debug               Starts the debug interface (Visual Studio), but only in Debug mode");
			Console.WriteLine("-h,--help                Shows this help");
			Console.WriteLine("-l,--launch              Launches the server");
			Console.WriteLine("-m,--messages            Shows the incoming and outcoming network messages");
			Console.WriteLine("-s,--silent              Hides the application console window");
			Console.WriteLine("-v,--version             Shows the version of the application");

			Environment.Exit(0);
		}


		private static void Version(string value)
		{
#if DEBUG
			var buildMode = "Debug";
#else
			var buildMode = "Release";
#endif
			var apiVersion = InterfaceProvider.Provide<IServiceFactory>().GetApiVersion(3);

			Console.WriteLine(string.Format(CultureInfo.InvariantCulture, 
				"  Quanotra.Payment.Shell.exe - {0}, Version: {1}", 
				buildMode,
				apiVersion));

			Environment.Exit(0);
		}


		private static void SetAnnounce(string announce)
		{
			Program.AnnounceUrl = announce;
		}


		private static void SetLaunch(string launch)
		{
			Program.MustLaunch = true;
		}


		private static void ShowMessages(string messages)
		{
			ProgramOptions.Instance.ShowMessages = true;
		}


		private static void StartDebug(string debug)
		{
#if DEBUG
			System.Diagnostics.Debugger.Launch();
#endif
		}


		private static void HideConsole(string hide)
		{
			ShowWindow(GetConsoleWindow(), 0);
		}


		private static void Announce()
		{
			if (Program.AnnounceUrl != null)
			{
				var client = InterfaceProvider.Provide<INetworkClient>
					();

				var version = InterfaceProvider.Provide<IServiceFactory>().GetApiVersion(3);
				var activeConfig = ServerConfigManager.Instance.GetActiveConfig();
				Platforms platform = InterfaceProvider.Provide<IPlatform>().GetPlatform();
				var announce = new AnnouncingMessage(activeConfig.Host, activeConfig.Port.ToString(), platform, version, activeConfig.GetRelativeRoute(activeConfig.ExecVerb), activeConfig.GetRelativeRoute(activeConfig.ShutdownVerb));

				if (ProgramOptions.Instance.ShowMessages)
				{
					NetworkLogger.Instance.WriteLine("Announcing...");
				}

				HttpStatusCode result;

				try
				{
					result = client.SendJsonAsync(Program.AnnounceUrl, announce, CancellationToken.None, 5000).Result;
					if (ProgramOptions.Instance.ShowMessages)
					{
						NetworkLogger.Instance
							.WriteLine(String.Format(CultureInfo.InvariantCulture,
							"Rec http code {0}\n\n",
							result.ToString()));
						
						System.Diagnostics.Trace
							.WriteLine(String.Format(CultureInfo.InvariantCulture,
							"Rec http code {0}\n\n",
							result.ToString()));
					}
				}
				catch (AggregateException ex)
				{
					if (ProgramOptions.Instance.ShowMessages)
					{
						NetworkLogger.Instance
							.WriteLine(String.Format(CultureInfo.InvariantCulture,
							"Error sending: {0}\n\n",
							ex.InnerException?.Message));
						
						System.Diagnostics.Trace
							.WriteLine(String.Format(CultureInfo.InvariantCulture,
							"Error sending: {0}\n\n",
							ex.InnerException?.Message));
					}
				}
			}
		}


		private static void Launch()
		{
			if (Program.MustLaunch)
			{
				if (ServerLauncher.Instance.CanLaunch())
				{
					Console.WriteLine("Starting server...");
					Program.Launched = ServerLauncher.Instance.Launch();
				}
				else
				{
					Console.WriteLine("Cannot start server. Another instance is already running...");
				}
			}
		}


		private static async Task RunServer()
		{
			if (Program.Launched)
			{
				Console.WriteLine("Press q to quit");
				
				Console.CancelKeyPress += async (sender, e) =>
				{
					e.Cancel = true;
					await ServerLauncher.Instance.Shutdown().ConfigureAwait(false);
				};

				await Task.Run(async () =>
				{
					do
					{
						try
						{
							if (Console.KeyAvailable)
							{
								var keyinfo = Console.ReadKey(true);
								if (keyinfo.Key == ConsoleKey.Q)
								{
									await ServerLauncher.Instance.Shutdown().ConfigureAwait(false);
								}
							}
						}
						catch (InvalidOperationException) //Don't let the app crash because of a console-related exception
						{ }
						finally
						{
							Thread.Sleep(200); //Add a small delay to avoid excesive CPU usage when not reading
						}
					} while (!ProgramLifetimeManager.Instance.GetToken().IsCancellationRequested);

					Console.WriteLine("Shutting down server...");
				}, ProgramLifetimeManager.Instance.GetToken());
			}
		}
	}
}
