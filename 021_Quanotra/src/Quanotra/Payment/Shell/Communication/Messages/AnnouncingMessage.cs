using Quanotra.Payment.Api;
using Quanotra.Payment.Base.Core;
using Newtonsoft.Json;

namespace Quanotra.Payment.Shell.Communication.Messages
{
	/// <summary>
	/// This message is used to announce the listening routes.
	/// </summary>
	class AnnouncingMessage
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="AnnouncingMessage"/> class.
		/// </summary>
		/// <param name="host">The host.</param>
		/// <param name="port">The port.</param>
		/// <param name="platform">The platform.</param>
		/// <param name="version">The version.</param>
		/// <param name="commandListeningRoute">The command listening route.</param>
		/// <param name="shutdownRoute">The shutdown route.</param>
		public AnnouncingMessage(string host, string port, Platforms platform, string version, string commandListeningRoute, string shutdownRoute)
		{
			// This is serialized as the announce body. The receiver sees the JSON names, such as
			// "exec" and "shutdown", not the property names.
			this.Host = host;
			this.Port = port;
			this.Platform = platform;
			this.Version = version;
			this.CommandListeningRoute = commandListeningRoute;
			this.ShutdownRoute = shutdownRoute;
		}


		/// <summary>
		/// Gets host.
		/// </summary>
		[JsonProperty("host", Required = Required.AllowNull)]
		public string Host
		{
			get;
		}


		/// <summary>
		/// Gets port.
		/// </summary>
		[JsonProperty("port", Required = Required.Always)]
		public string Port
		{
			// Unlike ServerConfig.Port, this is text, so it goes out as a quoted JSON string.
			get;
		}


		/// <summary>
		/// Gets platform
		/// </summary>
		[JsonProperty("platform", Required = Required.Always)]
		public Platforms Platform
		{
			get;
		}


		/// <summary>
		/// Gets version.
		/// </summary>
		[JsonProperty("version", Required = Required.Always)]
		public string Version
		{
			get;
		}


		/// <summary>
		/// Gets commandListeningRoute.
		/// </summary>
		[JsonProperty("exec", Required = Required.Always)]
		public string CommandListeningRoute
		{
			// This holds a relative route such as "/Name/1_2/exec", not a full URL. Host and port
			// are sent separately.
			get;
		}


		/// <summary>
		/// Gets shutdown.
		/// </summary>
		[JsonProperty("shutdown", Required = Required.Always)]
		public string ShutdownRoute
		{
			get;
		}
	}
}
