/*
 * Marks the command's BVR IDs as acknowledged in the BVR engine, commits the change through
 * ICommitEngine and logs success. Run logs success even when an already requested cancellation
 * made WriteToStore return before touching the engine.
 */
using Quanotra.Payment.Api.Commands;
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Reactive.Linq;

namespace Quanotra.Payment.Api.Implementation.Commands
{
    internal class AckBvrsCommandRunner : CommandRunner<AckBvrsCommand>
    {
        public override async Task Run()
        {
            await this.WriteToStore();
            Logger.WriteLine(this.Command.UserConfig, "Api::CommandProcessor - Acknowledging of bvrs correctly executed");
        }

        private async Task WriteToStore()
        {
            if (this.Token.IsCancellationRequested)
            {
                return;
            }

            var engine = this.EngineProvider.Get<Engine.Bvr.IBvrEngine>();
            // The IDs go through ChunkifyAndDispatchProgression with Completion and the token, and
            // each group it hands back is turned into an array for SetBvrsAcknowledged.
            // ApplyChanges below is awaited only after this whole sequence finishes.
            await this.Command.BvrsIds.ToObservable()
                                      .ChunkifyAndDispatchProgression(this.Completion, ids => engine.SetBvrsAcknowledged(this.Command.UserConfig, ids.ToArray()), this.Token);
            await this.EngineProvider.Get<Engine.ICommitEngine>()
                                     .ApplyChanges(this.Command.UserConfig, "Api::CommandProcessor - Acknowledging of bvrs")
                                     .ConfigureAwait(false);
        }
    }
}
