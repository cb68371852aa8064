/*
 * Marks a request to generate a payment file; it carries nothing beyond the base command data, so
 * Check only runs the base validation.
 */
using System;
using Quanotra.Payment.Base.Config;

namespace Quanotra.Payment.Api.Implementation.Commands
{
    internal sealed class GeneratePaymentFileCommand : Command
    {
        public GeneratePaymentFileCommand(Guid identification, IUserConfig userConfig) : base(identification, userConfig, Api.Commands.CommandTypes.GeneratePaymentFile)
        {
        }

        public override void Check()
        {
            base.Check();
        }
    }
}
