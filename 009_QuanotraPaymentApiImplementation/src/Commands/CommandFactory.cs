/*
 * Turns JSON into commands and commands back into JSON with Newtonsoft.Json. The constructor
 * builds the reading settings once. They hold a CommandConverter for the command itself and
 * FactoryElementConverter instances, each typed with a factory interface and the model interface
 * it yields. These cover the files, user configs, payments, sessions, login challenges and account
 * infos a command can carry. Writing uses default settings.
 */
#region Usings
using Quanotra.Payment.Api.Commands;
using Quanotra.Payment.Base.Config;
using Quanotra.Payment.Base.Utils;
using Quanotra.Payment.Model.Payment;
using Quanotra.Payment.Model.Payment.Factories;
using Quanotra.Payment.Transmission.Login;
using Quanotra.Payment.Transmission.PostFinance;
using Newtonsoft.Json;
using System;
using System.Linq;
using Quanotra.Payment.Model.Account;
using Quanotra.Payment.Model.Account.Factories;
#endregion

namespace Quanotra.Payment.Api.Implementation.Commands
{
    /// <summary>
    /// Factory of commands, creates the commands from their json representation and exports them back to json
    /// </summary>
    internal sealed class CommandFactory : Api.Commands.ICommandFactory, IJsonSerializable<ICommand>
    {
        private readonly JsonSerializerSettings DeserializationSettings;

        public CommandFactory()
        {
            // Newtonsoft.Json cannot create interface-typed members by itself, so every interface
            // that can appear inside a command needs its converter here.
            var converters = new JsonConverter[]
            {
                new CommandConverter(),
                new FactoryElementConverter<IFileFactory, IFile>(),
                new FactoryElementConverter<IUserConfigFactory, IUserConfig>(),
                new FactoryElementConverter<IAtomicPaymentFactory, IAtomicPayment>(),
                new FactoryElementConverter<ILoginSessionFactory, ILoginSession>(),
                new FactoryElementConverter<IPostFinanceMobileSessionFactory, IPostFinanceMobileSession>(),
                new FactoryElementConverter<IPostFinanceLoginChallengeFactory, IPostFinanceLoginChallenge>(),
                new FactoryElementConverter<IAccountInfoFactory, IAccountInfo>(),
            };

            var settings = new JsonSerializerSettings();
            settings.Converters = converters;

            this.DeserializationSettings = settings;
        }

        public ICommand CreateFromJson(String commandJson)
        {
            return JsonConvert.DeserializeObject<ICommand>(commandJson, this.DeserializationSettings);
        }

        public String ExportToJson(ICommand command)
        {
            // Default settings, so none of the converters above apply when writing.
            return JsonConvert.SerializeObject(command);
        }
    }
}
