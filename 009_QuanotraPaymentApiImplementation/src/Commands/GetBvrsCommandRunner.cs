/*
 * Streams BVR notifications of the requested status to the caller in chunks. DispatchBvrs sets the
 * completion total from the engine's count for that status. It then passes the engine's BVR
 * sequence to ChunkifyAndDispatchProgression, which sends each chunk as a BvrNotificationsEvent,
 * and Run logs success afterwards.
 */
using Quanotra.Payment.Api.Implementation.Responses;
using Quanotra.Payment.Engine;
using Quanotra.Payment.Engine.Bvr;
using Quanotra.Payment.Model.Bvr;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Quanotra.Payment.Api.Implementation.Commands
{
    class GetBvrsCommandRunner
        : CommandRunner<GetBvrsCommand>
    {
        public override async Task Run()
        {
            await this.DispatchBvrs().ConfigureAwait(false);

            Logger.WriteLine(
                this.Command.UserConfig,
                "Api::CommandProcessor - Getting of bvr notifications correctly executed");
        }

        private async Task DispatchBvrs()
        {
            var engine = EngineProvider.Get<IBvrEngine>();
            // An unset Range falls back to Completion.DefaultRetrievingItemsRange.
            int range = this.Command.Range.HasValue ? this.Command.Range.Value : Completion.DefaultRetrievingItemsRange;
            // The total comes from a separate count query with the same status, made before the
            // sequence below is read.
            Completion.SetTotalOperations(engine.GetBvrsCount(this.Command.UserConfig, this.Command.BvrsStatus));
            // Null is passed as the id filter.
            await engine.GetBvrs(this.Command.UserConfig, this.Command.BvrsStatus, null)
                .ChunkifyAndDispatchProgression(
                    this.Completion,
                    chunk => this.DispatchEvent(this.Command.Identification, new BvrNotificationsEvent(chunk), this.Command.UserConfig),
                    this.Token,
                    range)
                .ConfigureAwait(false);
        }
    }
}
