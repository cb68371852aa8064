/*
 * Sends the acknowledged BVR records to the client in batches. The engine first returns the
 * matching ids, and their count becomes the completion total. The records for those ids are then
 * passed, with the completion tracker and the token, to ChunkifyAndDispatchProgression. Its
 * callback dispatches each batch as a BvrNotificationsEvent.
 */
using Quanotra.Payment.Api.Commands;
using Quanotra.Payment.Api.Implementation.Responses;
using Quanotra.Payment.Engine.Bvr;
using Quanotra.Payment.Model.Bvr;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace Quanotra.Payment.Api.Implementation.Commands
{
    /// <summary>
    /// Responsible for launching a GetAcknowledgedBvrsCommand on the api
    /// </summary>
    internal class GetAcknowledgedBvrsCommandRunner : CommandRunner<GetAcknowledgedBvrsCommand>
    {
        /// <summary>
        /// Executes the command itself and dispatches information about the status of the request
        /// </summary>
        public async override Task Run()
        {
            await this.DispatchBvrs().ConfigureAwait(false);
            // Logged only when the dispatch finishes without throwing; failures go to
            // CommandProcessor's catch.
            this.Logger.WriteLine(this.Command.UserConfig, "Api::CommandProcessor - Getting of acknowledged bvr notifications correctly executed");
        }

        private async Task DispatchBvrs()
        {
            var bvrEngine = this.EngineProvider.Get<IBvrEngine>();

            // Batch size falls back to CommandCompletion's retrieving range of 100 when the
            // command gives none.
            int range = this.Command.Range.HasValue ? this.Command.Range.Value : this.Completion.DefaultRetrievingItemsRange;
            int ignoredBvrsCount = this.Command.IgnoredBvrsCount.HasValue ? this.Command.IgnoredBvrsCount.Value : 0;
            // Absent values become 0 to skip and -1 for the total, and both are passed on
            // unchanged to GetAcknowledgedBvrsIds.
            int totalBvrs = this.Command.TotalBvrs.HasValue ? this.Command.TotalBvrs.Value : -1;

            var bvrIds = bvrEngine.GetAcknowledgedBvrsIds(this.Command.UserConfig, ignoredBvrsCount, totalBvrs);
            this.Completion.SetTotalOperations(bvrIds.Count());

            await bvrEngine.GetBvrs(this.Command.UserConfig, Engine.Bvr.BvrStatuses.Acknowledged, bvrIds)
                .ChunkifyAndDispatchProgression(this.Completion,     chunk => this.DispatchEvent(this.Command.Identification, new BvrNotificationsEvent(chunk), this.Command.UserConfig), this.Token, range).ConfigureAwait(false);
        }
    }
}
