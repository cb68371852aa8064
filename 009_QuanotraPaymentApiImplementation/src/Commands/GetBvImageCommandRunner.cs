/*
 * Sends the stored TIFF image for one bv id as a FileContentEvent, if that image exists.
 */
using Quanotra.Payment.Api.Implementation.Responses;
using Quanotra.Payment.Engine;
using Quanotra.Payment.Engine.Bvr;
using System;
using System.Threading.Tasks;

namespace Quanotra.Payment.Api.Implementation.Commands
{
    class GetBvImageCommandRunner
        : CommandRunner<GetBvImageCommand>
    {
        public override async Task Run()
        {
            await this.DispatchBvImage().ConfigureAwait(false);

            Logger.WriteLine(
                this.Command.UserConfig,
                "Api::CommandProcessor - Getting of bv image correctly executed");
        }

        private async Task DispatchBvImage()
        {
            IBvImageFolder bvImageFolder = EngineProvider.Get<IBvImageFolder>();
            // The file name is the id plus ".tiff", so BvId 42 gives "42.tiff".
            string imageName = this.Command.BvId + ".tiff";
            // A missing image yields no event and no error; Run still logs success.
            if (bvImageFolder.ImageExists(this.Command.UserConfig, imageName))
            {
                var bvImage = bvImageFolder.GetImage(this.Command.UserConfig, imageName);
                this.DispatchEvent(this.Command.Identification, new FileContentEvent(bvImage), this.Command.UserConfig);
            }

            // An already-completed task that lets the method stay async although all its work is
            // synchronous.
            await Task.FromResult(true);
        }
    }
}
