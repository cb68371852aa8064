/*
 * Registers one concrete implementation for each of ten service interfaces in the shared
 * InterfaceProvider. Code written against the Base interfaces can then resolve config, resource,
 * XML, file, archive, hashing, encryption, platform and network services. Initialize has to run
 * before any of those interfaces are requested from the provider.
 */
using Quanotra.Payment.Base.Config;
using Quanotra.Payment.Base.Core;
using Quanotra.Payment.Base.Crypto;
using Quanotra.Payment.Base.Implementation.Config;
using Quanotra.Payment.Base.Implementation.Core;
using Quanotra.Payment.Base.Implementation.Crypto;
using Quanotra.Payment.Base.Implementation.Network;
using Quanotra.Payment.Base.Implementation.Resources;
using Quanotra.Payment.Base.Implementation.Utils;
using Quanotra.Payment.Base.Implementation.Utils.Unarchive;
using Quanotra.Payment.Base.Network;
using Quanotra.Payment.Base.Resources;
using Quanotra.Payment.Base.Utils;
using Quanotra.Payment.Base.Utils.Unarchive;

namespace Quanotra.Payment.Base.Implementation
{
    public sealed class BaseInterfaceInitializer
	{
		/// <summary>
		/// Each call constructs new instances of all ten implementations and hands them to Register
		/// in the order below.
		/// </summary>
		public static void Initialize()
		{
			InterfaceProvider.Register<IUserConfigFactory>(new UserConfigFactory());
			InterfaceProvider.Register<IStringResourceManager>(new StringResourceManager());
			InterfaceProvider.Register<IResourceContentManager>(new ResourceContentManager());
			InterfaceProvider.Register<IXmlUtils>(new XmlUtils());
			InterfaceProvider.Register<IFileFactory>(new FileFactory());
			InterfaceProvider.Register<IUnarchiverFactory>(new UnarchiverFactory());
			InterfaceProvider.Register<IHashEncoder>(new HashEncoder());
			InterfaceProvider.Register<ISymmetricEncryption>(new SymmetricEncryption());
			InterfaceProvider.Register<IPlatform>(new Platform());
			InterfaceProvider.Register<INetworkClient>(new NetworkClient());
		}
	}
}
