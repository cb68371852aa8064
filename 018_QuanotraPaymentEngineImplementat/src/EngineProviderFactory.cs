/*
 * Each call builds a new engine provider with its own store, and the caller owns the result.
 */
using Quanotra.Payment.Base.Config;
using Quanotra.Payment.Storage.Store;

namespace Quanotra.Payment.Engine.Implementation
{
    internal class EngineProviderFactory : IEngineProviderFactory
    {
        public IEngineProvider Create(IUserConfig config)
        {
            return new EngineProvider(config);
        }
    }
}
