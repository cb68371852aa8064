using Quanotra.Payment.Api.Implementation;
using Quanotra.Payment.Base.Implementation;
using Quanotra.Payment.Business.Implementation;
using Quanotra.Payment.Engine.Implementation;
using Quanotra.Payment.Model.Implementation;
using Quanotra.Payment.Storage.Implementation;
using Quanotra.Payment.Transmission.Implementation;

namespace Quanotra.Payment.Shell
{
	/// <summary>
	/// This class initializes the application.
	/// </summary>
	public sealed class AppInitializer
	{
		/// <summary>
		/// App initializer singleton.
		/// </summary>
		private static AppInitializer instance = new AppInitializer();


		/// <summary>
		/// Gets the instance of the class.
		/// </summary>
		public static AppInitializer Instance
		{
			get
			{
				return AppInitializer.instance;
			}
		}


		private AppInitializer()
		{
		}


		/// <summary>
		/// Initializes the application.
		/// </summary>
		public void Initialize()
		{
			// Layers run from Base up to Api. Main calls this before option parsing, because the
			// -v handler and ServerConfigManager already look up interfaces.
			BaseInterfaceInitializer.Initialize();
			StorageInterfaceInitializer.Initialize();
			ModelInterfaceInitializer.Initialize();
			BusinessInterfaceInitializer.Initialize();
			TransmissionInterfaceInitializer.Initialize();
			EngineInterfaceInitializer.Initialize();
			ApiInterfaceInitializer.Initialize();
		}
	}
}
