/*
 * Answers a GetBvrCommand by reading the BVR entries not yet acknowledged for the command's user
 * config from IBvrQueue and dispatching them as one BvrNotificationsEvent keyed by the command
 * identification. The completion dispatch starts only after the data event's dispatch has been
 * awaited, and the whole run sits between GET_BVR begin and end log entries.
 */
using Quanotra.Payment.Api.Commands;
using Quanotra.Payment.Api.Implementation.Responses;
using Quanotra.Payment.Base;
using Quanotra.Payment.Engine.Queues;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Quanotra.Payment.Api.Implementation.Commands
{
    internal class GetBvrCommandRunner : CommandRunner
    {
        public GetBvrCommandRunner(CommandContext context) : base(context)
        {
        }

        public async override Task Run(ICommand command, CancellationToken token)
        {
            var genBvrCommand = command as GetBvrCommand;

            this.LogBegin(command.UserConfig, "GET_BVR", command.Identification);
            await this.DispatchBvr(genBvrCommand).ConfigureAwait(false);
            this.Logger.WriteLine(genBvrCommand.UserConfig, "Api::CommandProcessor - Getting of bvr notifications correctly executed");
            await this.DispatchCompleted(genBvrCommand);
            this.LogEnd(command.UserConfig, "GET_BVR", command.Identification);
        }

        private async Task DispatchBvr(GetBvrCommand cmd)
        {
            var bvrs = InterfaceProvider.Provide<IBvrQueue>().GetNotAcknowledgedBvr(cmd.UserConfig);

            // The full set of entries goes out in a single event rather than one event per entry.
            await this.Dispatcher.DispatchEvent(cmd.Identification, new BvrNotificationsEvent(bvrs), cmd.UserConfig);

        }

    }
}
