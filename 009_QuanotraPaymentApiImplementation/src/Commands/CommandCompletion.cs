/*
 * Reports a command's progress to its observer as completion-percentage events. A runner sets the
 * total number of operations first. Each DispatchProgression call then adds to the completed count
 * and emits completed divided by total, tagged with the command's user config and identification.
 */
using Quanotra.Payment.Api.Commands;
using Quanotra.Payment.Api.Implementation.Responses;
using Quanotra.Payment.Api.Responses.Codes;
using Quanotra.Payment.Base.Config;
using System;
using System.Threading;

namespace Quanotra.Payment.Api.Implementation.Commands
{
    internal class CommandCompletion
    {
        private readonly IObserver<IApiResponse> Observer;
        private readonly ICommand Command;
        private readonly CancellationToken Token;

        private Int32 TotalOperations;
        private Int32 CompletedOperations;

        public readonly int DefaultProcessingItemsRange = 5;
        public readonly int DefaultRetrievingItemsRange = 100;

        public CommandCompletion(IObserver<IApiResponse> observer, ICommand command, CancellationToken token)
        {
            this.Observer = observer;
            this.Command = command;
            this.Token = token;
            this.TotalOperations = 0;
            this.CompletedOperations = 0;
        }

        public void SetTotalOperations(Int32 value)
        {
            if (value < 0)
            {
                throw new ArgumentException("Total operations cannot be negative");
            }

            this.TotalOperations = value;
        }

        public void DispatchProgression(Int32 value = 1)
        {
            this.CompletedOperations += value;

            // Once the completed count passes the total, calls send nothing; with the total left
            // at zero, the first default call makes 1 > 0 and is silent.
            if (this.CompletedOperations > this.TotalOperations) return;
            // A fraction, not a percent: a total of 4 after two calls gives 0.5.
            double percentage = ((double)this.CompletedOperations) / this.TotalOperations;

            this.Observer.OnNext(ResponseConstructor.GenerateEvent(this.Command.UserConfig, this.Command.Identification, new CompletionPercentageEvent(percentage)));
        }
    }
}
