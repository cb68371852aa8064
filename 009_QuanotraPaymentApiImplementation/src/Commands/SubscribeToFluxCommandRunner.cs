/*
 * Registers the user's config for the requested flux type with FluxesManager, then logs the flux
 * type together with the config's URL.
 */
using System.Globalization;
using System.Threading.Tasks;

namespace Quanotra.Payment.Api.Implementation.Commands
{
    internal class SubscribeToFluxCommandRunner
        : CommandRunner<SubscribeToFluxCommand>
    {
        public override async Task Run()
        {
            FluxesManager.Subscribe(this.Command.UserConfig, this.Command.FluxType);
            // Subscribe is not awaited; this completed task only gives the async method an await.
            await Task.FromResult(true);

            Logger.WriteLine(
                this.Command.UserConfig,
                string.Format(
                    CultureInfo.InvariantCulture,
                    "Api::CommandProcessor - Subscription to flux {0} of url {1} correctly executed",
                    this.Command.FluxType,
                    this.Command.UserConfig.Url));
        }
    }
}
