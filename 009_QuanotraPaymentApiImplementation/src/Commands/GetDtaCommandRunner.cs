/*
 * Answers a GetDtaCommand by reading the received DTA files for the command's user config from
 * IDtaQueue and dispatching them as one DtaFilesEvent keyed by the command identification. The
 * completion dispatch starts only after the data event's dispatch has been awaited, and the whole
 * run sits between GET_DTA begin and end log entries.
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
    internal class GetDtaCommandRunner : CommandRunner
    {

        public GetDtaCommandRunner(CommandContext context) : base(context)
        {
        }

        public async override Task Run(ICommand command, CancellationToken token)
        {
            var genDtaCommand = command as GetDtaCommand;

            this.LogBegin(command.UserConfig, "GET_DTA", command.Identification);
            await this.DispatchDta(genDtaCommand).ConfigureAwait(false);
            this.Logger.WriteLine(genDtaCommand.UserConfig, "Api::CommandProcessor - Getting of dta models correctly executed");
            await this.DispatchCompleted(genDtaCommand);
            this.LogEnd(command.UserConfig, "GET_DTA", command.Identification);
        }

        private async Task DispatchDta(GetDtaCommand cmd)
        {
            var dtaFiles = InterfaceProvider.Provide<IDtaQueue>().GetReceivedDta(cmd.UserConfig);

            // The full set of files goes out in a single event rather than one event per file.
            await this.Dispatcher.DispatchEvent(cmd.Identification, new DtaFilesEvent(dtaFiles), cmd.UserConfig);

        }

    

    }
}
