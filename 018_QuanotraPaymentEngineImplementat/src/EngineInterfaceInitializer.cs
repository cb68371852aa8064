/*
 * Registers the engine provider factory with the shared interface provider, making
 * IEngineProviderFactory resolvable.
 */
using Quanotra.Payment.Base;

namespace Quanotra.Payment.Engine.Implementation
{
    public sealed class EngineInterfaceInitializer
    {
        public static void Initialize()
        {
            InterfaceProvider.Register<IEngineProviderFactory>(new EngineProviderFactory());
        }
    }
}
