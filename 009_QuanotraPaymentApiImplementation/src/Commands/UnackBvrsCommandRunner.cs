/*
 * Clears the acknowledged mark on the command's BVR IDs through the BVR engine, commits the change
 * through ICommitEngine and logs success. This mirrors the acknowledge runner, but calls UnackBvrs
 * instead. Run logs success even when cancellation skipped the write.
 */
using Quanotra.Payment.Api.Commands;
using System.Linq;
using System.Reactive.Linq;
using System.Threading.Tasks;

namespace Quanotra.Payment.Api.Implementation.Commands
{
    internal class UnackBvrsCommandRunner : CommandRunner<UnackBvrsCommand>
    {
        public override async Task Run()
        {
            await this.WriteToStore()
                      .ConfigureAwait(false);
            Logger.WriteLine(this.Command.UserConfig, "Api::CommandProcessor - Unacknowledging of bvrs correctly executed");
        }
        
        private async Task WriteToStore()
        {
            if (this.Token.IsCancellationRequested)
            {
                return;
            }
            
            var engine = this.EngineProvider.Get<Engine.Bvr.IBvrEngine>();
            // The IDs go through ChunkifyAndDispatchProgression with Completion and the token, and
            // each group it yields is passed to UnackBvrs as an array. ApplyChanges runs only
            // after this sequence completes.
            await this.Command.BvrsIds.ToObservable()
                                      .ChunkifyAndDispatchProgression(this.Completion, ids => engine.UnackBvrs(this.Command.UserConfig, ids.ToArray()), this.Token);
            await this.EngineProvider.Get<Engine.ICommitEngine>()
                                     .ApplyChanges(this.Command.UserConfig, "Api::CommandProcessor - Unacknowledging of bvrs")
                                     .ConfigureAwait(false);
        }
    }
}
