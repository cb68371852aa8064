/*
 * Registers this library's service factory and command factory with the shared interface provider,
 * so later lookups of IServiceFactory or ICommandFactory return these instances.
 */
using Quanotra.Payment.Api.Commands;
using Quanotra.Payment.Api.Implementation.Commands;
using Quanotra.Payment.Base;

namespace Quanotra.Payment.Api.Implementation
{
    public sealed class ApiInterfaceInitializer
    {
        public static void Initialize()
        {
            InterfaceProvider.Register<IServiceFactory>(new ServiceFactory());
            InterfaceProvider.Register<ICommandFactory>(new CommandFactory());
        }
    }
}
