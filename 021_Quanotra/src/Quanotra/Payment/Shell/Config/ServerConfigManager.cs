using Quanotra.Payment.Api;
using Quanotra.Payment.Base;
using Quanotra.Payment.Storage.File;
using System;
using System.Globalization;

namespace Quanotra.Payment.Shell.Config
{
	/// <summary>
	/// This class manages the server configuration.
	/// </summary>
	class ServerConfigManager
	{
		/// <summary>
		/// This value is part of both file names, for example "Default_0.5.config". Changing it
		/// means older files are no longer read.
		/// </summary>
		private const string Version = "0.5";

		/// <summary>
		/// The default host
		/// </summary>
		private const string DefaultHost = "127.0.0.1";

		/// <summary>
		/// The default port
		/// </summary>
		private const int DefaultPort = 20022;

		/// <summary>
		/// The default command’s verb
		/// </summary>
		private const string DefaultCommandsVerb = "exec";

		/// <summary>
		/// The default shutdown verb
		/// </summary>
		private const string DefaultShutdownVerb = "shutdown";

		/// <summary>
		/// The default shutdown timeout
		/// </summary>
		private const int DefaultShutdownTimeout = 600000;

		private readonly string DefaultFilePath;
		private readonly string ActiveFilePath;

		/// <summary>
		/// Initializes a new instance of the <see cref="ServerConfigManager"/> class.
		/// </summary>
		private ServerConfigManager()
		{
			var fs = InterfaceProvider.Provide<IFileSystem>();
			
			//Note: GetCommonDataPath instead of GetUserDataPath to consume same config for all device users.
		
			this.DefaultFilePath = fs.CombinePath(fs.GetCommonDataPath(), string.Format(CultureInfo.InvariantCulture, "Default_{0}.config", Version));
			// Active settings are per user while defaults are shared, so each user's running copy
			// records its own port.
			this.ActiveFilePath = fs.CombinePath(fs.GetUserDataPath(), string.Format(CultureInfo.InvariantCulture, "Active_{0}.config", Version));

			// This reads or creates the default file when Instance is first touched, so the
			// file-system interface must be registered by then.
			this.DefaultConfig = this.GenerateDefaultConfig();

			this.ActiveConfig = null;
		}


		/// <summary>
		/// Gets the default configuration.
		/// </summary>
		public ServerConfig DefaultConfig
		{
			get;
		}


		/// <summary>
		/// Gets the <see cref="ServerConfigManager"/> instance.
		/// </summary>
		public static ServerConfigManager Instance { get; } = new ServerConfigManager();


		/// <summary>
		/// Gets the active configuration.
		/// </summary>
		private ServerConfig ActiveConfig
		{
			get;
			set;
		}


		/// <summary>
		/// Sets the active configuration.
		/// </summary>
		/// <param name="activeConfig">The active configuration.</param>
		public void SetActiveConfig(ServerConfig activeConfig)
		{
			this.ActiveConfig = activeConfig;
			ServerConfig.Save(ActiveFilePath, this.ActiveConfig);
		}


		/// <summary>
		/// Gets the currently active configuration settings.
		/// </summary>
		public ServerConfig GetActiveConfig()
		{
			// Until SetActiveConfig runs in this process, the file from an earlier run is used,
			// then the defaults. The loaded file is not cached.
			if (this.ActiveConfig == null)
			{
				var config = ServerConfig.Load(this.ActiveFilePath);

				if (config == null)
				{
					return this.DefaultConfig;
				}

				return config;
			}

			return this.ActiveConfig;
		}


		private ServerConfig GenerateDefaultConfig()
		{
			// An unreadable or incomplete default file is replaced with the built-in values. A
			// valid one is never overwritten.
			var config = ServerConfig.Load(this.DefaultFilePath);
			if (config == null)
			{

				config = new ServerConfig(DefaultHost,
										  DefaultPort,
										  DefaultCommandsVerb,
										  DefaultShutdownVerb,
										  DefaultShutdownTimeout);

				ServerConfig.Save(this.DefaultFilePath, config);
			}

			return config;
		}
	}
}
