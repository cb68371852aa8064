using Quanotra.Payment.Base;
using Quanotra.Payment.Base.Extensions;
using Quanotra.Payment.Base.Core;
using Quanotra.Payment.Shell.Backend;
using Quanotra.Payment.Shell.Config;
using Quanotra.Payment.Shell.Communication.Server;
using Quanotra.Payment.Storage.File;
using System;
using System.Diagnostics;
using System.Globalization;
using System.Threading;
using System.Threading.Tasks;

namespace Quanotra.Payment.Shell
{
	/// <summary>
	/// This class launches the backend server.
	/// </summary>
	class ServerLauncher : IDisposable
	{
		/// <summary>
		/// Gets the instance of this class.
		/// </summary>
		public static ServerLauncher Instance
		{
			get
			{
				return ServerLauncher.instance;
			}
		}


		/// <summary>
		/// Server launcher instance.
		/// </summary>
		private static ServerLauncher instance = new ServerLauncher();

		/// <summary>
		/// The minimal valid port number.
		/// </summary>
		private readonly int LowestPort = 1025;

		/// <summary>
		/// The maximal valid port number.
		/// </summary>
		private readonly int HighestPort = 65535;

		/// <summary>
		/// Backend module.
		/// </summary>
		private BackendModule Module;

		/// <summary>
		/// Execution mutex.
		/// </summary>
		private Mutex Mutex;

		/// <summary>
		/// A flag indicating whether the program was launched and has a lock file.
		/// </summary>
		private bool LaunchedOnMono;


		private ServerLauncher()
		{
			this.LaunchedOnMono = false;
		}


		~ServerLauncher()
		{
			Dispose(false);
		}


		/// <summary>
		/// Disposes of the object.
		/// </summary>
		public void Dispose()
		{
			GC.SuppressFinalize(this);
			Dispose(true);
		}


		/// <summary>
		/// Releases unmanaged and - optionally - managed resources.
		/// </summary>
		/// <param name="isDisposing">true to release both managed and unmanaged resources; false to release only unmanaged resources.</param>
		protected virtual void Dispose(bool isDisposing)
		{
			// Only the Mono path creates a lock file, so only then is one removed. The .NET path
			// uses the named mutex instead.
			if (this.LaunchedOnMono)
			{
				var fs = InterfaceProvider.Provide<IFileSystem>();
				var lockFilePath = fs.CombinePath(fs.GetUserDataPath(), this.GetLockFileName());

				if (fs.FileExists(null, lockFilePath))
				{
					fs.DeleteFile(null, lockFilePath);
				}
			}
		}


		/// <summary>
		/// Launches the server in the specified port (using the first available port).
		/// </summary>
		/// <returns>When the server was correctly launched, true; otherwise false.</returns>
		public bool Launch()
		{
			// The saved default port is the starting point, and the search moves upward from it.
			var config = ServerConfigManager.Instance.DefaultConfig;

			if (!this.CheckPortRange(config.Port))
			{
				Console.WriteLine($"The specified port range is not allowed. Valid ports are from {this.LowestPort} to {this.HighestPort}.");
				return false;
			}

			var port = config.Port;

			// Ports are tried in rising order. For example, a busy 20022 leads to a try on 20023.
			while (port < this.HighestPort)
			{
				try
				{
					config = config.WithPort(port);

					this.Module = new BackendModule(config);
					// The returned task is not awaited. Only exceptions raised by the call itself,
					// not ones stored in that task, reach the catch below.
					this.Module.Listen(ProgramLifetimeManager.Instance.GetToken()).ConfigureAwait(false);

					// The active config is saved only after Listen accepted the port, so the file
					// holds the port actually in use.
					ServerConfigManager.Instance.SetActiveConfig(config);

					return true;
				}
				catch (Exception ex)
				{
					// Only a busy port moves on to the next one. Any other failure ends the
					// launch.
					if (ex is NetworkServerException && ((NetworkServerException)ex).ErrorCode == NetworkServerErrorCodes.PortUnavailable)
					{
						port++;
						continue;
					}

					Console.WriteLine("Server cannot start: {0}", ex.Message);
					return false;
				}
			}

			return false;
		}


		/// <summary>
		/// Shuts the server down.
		/// </summary>
		public async Task Shutdown()
		{
			// Module is set only by a successful Launch, and RunServer calls this only in that
			// case.
			await this.Module.Shutdown().ConfigureAwait(false);
		}


		/// <summary>
		/// Checks whether the server can be properly launched.
		/// </summary>
		public bool CanLaunch()
		{
			var platform = InterfaceProvider.Provide<IPlatform>();

			if (platform.IsRunningOnDotNet())
			{
				return this.CanLaunchOnDotNet();
			}
			else if (platform.IsRunningOnMono())
			{
				return this.CanLaunchOnMono();
			}

			// An unknown platform throws instead of being allowed to launch.
			throw new InvalidProgramException("Platform not recognized");
		}


		private bool CanLaunchOnDotNet()
		{
			// The named mutex in the session-local namespace allows one running copy per session.
			// WaitOne(0) tests without blocking, and a held mutex stays owned for the rest of the
			// process.
			this.Mutex = new Mutex(false, "Local\\GARDEMEX_PAYMENT");

			if (!this.Mutex.WaitOne(0, false))
			{
				// Another process owns the mutex, so drop our handle and report that launching is
				// not possible.
				this.Mutex.Close();
				this.Mutex = null;
			}

			return this.Mutex != null;
		}


		private bool CanLaunchOnMono()
		{
			var fileSystem = InterfaceProvider.Provide<IFileSystem>();

			// The lock file lives in the per-user data folder, so on Mono the single-copy check is
			// per user.
			var lockFilePath = fileSystem.CombinePath(fileSystem.GetUserDataPath(), this.GetLockFileName());

			//When the program crashes, no lockfile is deleted, so we have to double check whether the file's Pid exist or not.
			this.EnsureNoCrashes(lockFilePath);
			
			if (!fileSystem.FileExists(null, lockFilePath))
			{
				// The lock file stores this process id so a later start can tell whether its owner
				// is still running.
				this.CreateLockFile(lockFilePath);
				this.LaunchedOnMono = true;

				return true;
			}

			//else: It exists, so there is a instance of the app already running
			return false;
		}


		private void EnsureNoCrashes(string lockFilePath)
		{
			var fileSystem = InterfaceProvider.Provide<IFileSystem>();
			var file = InterfaceProvider.Provide<IFileReader>();

			if (!fileSystem.FileExists(null, lockFilePath))
			{
				return;
			}

			// The content must be the decimal process id written by CreateLockFile.
			int pid;
			if (!int.TryParse(file.ReadBytes(null, lockFilePath).ToUTF8String(), NumberStyles.Integer, CultureInfo.InvariantCulture, out pid))
			{
				fileSystem.DeleteFile(null, lockFilePath);
				return;
			}

			try
			{
				// GetProcessById throws when no process has that id. The lock is then stale and is
				// removed. An id reused by another process keeps the file.
				Process.GetProcessById(pid);
			}
			catch (Exception)
			{
				fileSystem.DeleteFile(null, lockFilePath);
			}
		}


		private void CreateLockFile(string filePath)
		{
			var fileSystem = InterfaceProvider.Provide<IFileSystem>();
			var file = InterfaceProvider.Provide<IFileWriter>();

			var pid = Process.GetCurrentProcess().Id.ToString();
			
			fileSystem.CreateFile(null, filePath);
			file.Write(null, filePath, pid.ToUTF8Bytes());
		}


		private bool CheckPortRange(int port)
		{
			// Both bounds are inclusive: 1025 and 65535 pass, while 1024 fails.
			if (port < this.LowestPort || port > this.HighestPort)
			{
				return false;
			}

			return true;
		}


		private string GetLockFileName()
		{
			return "server.lock";
		}
	}
}
