using Quanotra.Payment.Api;
using Quanotra.Payment.Base;
using Quanotra.Payment.Storage.File;
using Newtonsoft.Json;
using System;
using System.Globalization;

namespace Quanotra.Payment.Shell.Config
{
	/// <summary>
	/// This class represents a server configuration.
	/// </summary>
	class ServerConfig
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="ServerConfig"/> class.
		/// </summary>
		/// <param name="host">The host.</param>
		/// <param name="port">The port.</param>
		/// <param name="execVerb">The exec verb.</param>
		/// <param name="shutdownVerb">The shutdown verb.</param>
		/// <param name="shutdownTimeout">The shutdown timeout.</param>
		public ServerConfig(string host, int port, string execVerb, string shutdownVerb, int shutdownTimeout)
		{
			// Newtonsoft.Json builds instances through this constructor by matching parameter
			// names to the JSON names. The getter-only properties cannot be set any other way.
			this.Host = host;
			this.Port = port;
			this.ExecVerb = execVerb;
			this.ShutdownVerb = shutdownVerb;
			this.ShutdownTimeout = shutdownTimeout;
		}


		/// <summary>
		/// Gets the server's host.
		/// </summary>
		[JsonProperty("host", Required = Required.AllowNull)]
		public string Host
		{
			get;
		}


		/// <summary>
		/// Gets the server's port.
		/// </summary>
		[JsonProperty("port", Required = Required.Always)]
		public int Port
		{
			get;
		}


		/// <summary>
		/// Gets the execution verb path.
		/// </summary>
		[JsonProperty("execVerb", Required = Required.Always)]
		public string ExecVerb
		{
			get;
		}


		/// <summary>
		/// Gets the shutdown verb path.
		/// </summary>
		[JsonProperty("shutdownVerb", Required = Required.Always)]
		public string ShutdownVerb
		{
			get;
		}


		/// <summary>
		/// Gets the timeout in ms for the shutdown.
		/// </summary>
		[JsonProperty("shutdownTimeout", Required = Required.Always)]
		public int ShutdownTimeout
		{
			get;
		}


		/// <summary>
		/// Loads the configuration from the specified path.
		/// </summary>
		/// <param name="configPath">The configuration path.</param>
		/// <returns>The server configuration if found; otherwise null.</returns>
		public static ServerConfig Load(string configPath)
		{
			var fs = InterfaceProvider.Provide<IFileSystem>();
			var file = InterfaceProvider.Provide<IFileReader>();

			// A missing file yields null, the same as an unparsable one, so callers fall back to
			// defaults.
			if (!fs.FileExists(null, configPath))
			{
				return null;
			}

			var fileContent = file.Read(null, configPath);

			try
			{
				// A file lacking any Required.Always field throws here and is treated like a
				// missing file. Only host may be null.
				return JsonConvert.DeserializeObject<ServerConfig>(fileContent);
			}
			catch (Exception)
			{
				return null;
			}
		}


		/// <summary>
		/// Saves the specified configuration.
		/// </summary>
		/// <param name="configPath">The configuration path.</param>
		/// <param name="config">The configuration.</param>
		public static void Save(string configPath, ServerConfig config)
		{
			var fileWriter = InterfaceProvider.Provide<IFileWriter>();

			fileWriter.WriteAsync(null, configPath, JsonConvert.SerializeObject(config), false);
		}


		/// <summary>
		/// Gets a new configuration with the specified port.
		/// </summary>
		/// <param name="port">The port.</param>
		public ServerConfig WithPort(int port)
		{
			// The config is immutable, so a port change produces a copy.
			return new ServerConfig(this.Host, port, this.ExecVerb, this.ShutdownVerb, this.ShutdownTimeout);
		}


		/// <summary>
		/// Gets the host url.
		/// </summary>
		public string GetHostUrl()
		{
			return string.Format(CultureInfo.InvariantCulture, "http://{0}:{1}", this.Host, this.Port);
		}


		/// <summary>
		/// Gets the product url.
		/// </summary>
		public string GetProductUrl()
		{
			var serviceFactory = InterfaceProvider.Provide<IServiceFactory>();
			// Spaces and dots become underscores so that name and version each form one path
			// segment. For example, version "1.2" becomes "1_2".
			var productName = serviceFactory.GetApiName().Replace(' ', '_').Replace('.', '_');
			var productVersion = serviceFactory.GetApiVersion(2).Replace(' ', '_').Replace('.', '_');

			return string.Format(CultureInfo.InvariantCulture, "{0}/{1}", productName, productVersion);

		}


		/// <summary>
		/// Gets the full route.
		/// </summary>
		/// <param name="verb">The verb.</param>
		public string GetFullRoute(string verb)
		{
			return string.Format(CultureInfo.InvariantCulture, "{0}{1}", this.GetHostUrl(), this.GetRelativeRoute(verb));
		}


		/// <summary>
		/// Gets the relative route to the specified verb.
		/// </summary>
		/// <param name="verb">The verb.</param>
		public string GetRelativeRoute(string verb)
		{
			// The result has the shape "/{name}/{version}/{verb}", for example "/Name/1_2/exec".
			// GetFullRoute prefixes the host url.
			return string.Format(CultureInfo.InvariantCulture, "/{0}/{1}", this.GetProductUrl(), verb);
		}
	}
}
