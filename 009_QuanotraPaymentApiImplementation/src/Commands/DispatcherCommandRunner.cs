using Quanotra.Payment.Api.Implementation.Fluxes;
using Quanotra.Payment.Api.Implementation.Responses;
using Quanotra.Payment.Api.Commands;
using Quanotra.Payment.Base;
using Quanotra.Payment.Base.Config;
using Quanotra.Payment.Storage.Log;
using System.Threading.Tasks;
using System.Threading;
using System;

namespace Quanotra.Payment.Api.Implementation.Commands
{
    /// <summary>
    /// Base for command runners; subclasses implement Run and call LogBegin, LogEnd and
    /// DispatchCompleted themselves.
    /// </summary>
    internal abstract class CommandRunner
    {
        protected ILogger Logger;
        protected CommandContext Context;

        public CommandRunner(CommandContext context)
        {
            // The logger is resolved from the provider once, at construction, rather than taken
            // from the context.
            this.Logger = InterfaceProvider.Provide<ILogger>();
            this.Context = context;
        }

        /// <summary>
        /// Retourn le dispatcher de réponse contenu dans le contexte de la commande
        /// </summary>
        protected ResponseDispatcher Dispatcher => this.Context.Dispatcher;
        protected FluxesManager FluxManager => this.Context.FluxManager;

        /// <summary>
        /// Loggue le début de la command
        /// </summary>
        protected void LogBegin(IUserConfig config, string commandName, Guid commandId)
        {
            this.Logger.WriteLine(config, $"Api::CommandProcessor - [====== START OF {commandName} COMMAND ({commandId}) ======]");
        }

        /// <summary>
        /// Loggue la fin de la command. Ajout de lignes vides supplémentaires
        /// </summary>
        protected void LogEnd(IUserConfig config, string commandName, Guid commandId)
        {
            this.Logger.WriteLine(config, $"Api::CommandProcessor - [------ END OF {commandName} COMMAND ({commandId}) ------]");
            // Three blank lines visually separate one command's log block from the next command's
            // START marker.
            this.Logger.WriteLine(config);
            this.Logger.WriteLine(config);
            this.Logger.WriteLine(config);
        }

        /// <summary>
        /// Envoye la réponse COMMAND_COMPLETED
        /// </summary>
        protected async Task DispatchCompleted(ICommand command)
        {
            // The completion response is sent only when a subclass calls this, tagged with that
            // command's identification and user config.
            await this.Dispatcher.DispatchCompleted(command.Identification, command.UserConfig);
        }

        #region Abstract
        /// <summary>
        /// Execute la commande
        /// </summary>
        public abstract Task Run(ICommand command, CancellationToken token);
        #endregion
    }
}
