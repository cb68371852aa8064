/*
 * Registers one newly built implementation for each of nine base-library interfaces with
 * InterfaceProvider, keyed by the interface type given as the type argument. Initialize is static
 * and keeps no state of its own. The implementations it registers cover configuration, string and
 * file resources, XML, files and archives, hashing, platform detection and HTTP.
 */
using Quanotra.Payment.Base.Config;
using Quanotra.Payment.Base.Core;
using Quanotra.Payment.Base.Network;
using Quanotra.Payment.Base.Resources;
using Quanotra.Payment.Base.Utils;
using Quanotra.Payment.Base.Win32.Config;
using Quanotra.Payment.Base.Win32.Core;
using Quanotra.Payment.Base.Win32.Network;
using Quanotra.Payment.Base.Win32.Resources;
using Quanotra.Payment.Base.Win32.Utils;

namespace Quanotra.Payment.Base.Win32
{
    /// <summary>
    /// The interface initializer for the base library.
    /// </summary>
    public sealed class BaseInterfaceInitializer
    {
        /// <summary>
        /// Registers all the interface implementations needed for the base library.
        /// </summary>
        public static void Initialize()
        {
            // Every implementation here is built with its parameterless constructor, so one new
            // object of each kind is made per Initialize call.
            InterfaceProvider.Register<IUserConfigFactory>(new UserConfigFactory());
            InterfaceProvider.Register<IStringResourceManager>(new StringResourceManager());
            InterfaceProvider.Register<IResourceContentManager>(new ResourceContentManager());
            InterfaceProvider.Register<IXmlUtils>(new XmlUtils());
            InterfaceProvider.Register<IFileFactory>(new FileFactory());
            InterfaceProvider.Register<IArchiver>(new Archiver());
            InterfaceProvider.Register<IHashEncoder>(new HashEncoder());
            InterfaceProvider.Register<IPlatform>(new Platform());
            InterfaceProvider.Register<INetworkClient>(new NetworkClient());
        }
    }
}
