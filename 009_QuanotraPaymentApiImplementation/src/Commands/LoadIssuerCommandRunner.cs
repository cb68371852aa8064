using Quanotra.Payment.Api.Commands;
using System;
using System.Threading.Tasks;

namespace Quanotra.Payment.Api.Implementation.Commands
{
    /// <summary>
    /// Responsible for launching a LoadIssuerCommand on the api
    /// </summary>
    internal class LoadIssuerCommandRunner : CommandRunner<LoadIssuerCommand>
    {
        /// <summary>
        /// Executes the command itself and dispatches information about the status of the request
        /// </summary>
        public async override Task Run()
        {
            // Nothing to do here. CommandProcessor still emits the Completed response afterwards.
            await Task.FromResult(true);
        }
    }
}
