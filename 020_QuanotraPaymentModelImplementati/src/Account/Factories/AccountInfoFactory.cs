/*
 * Builds IAccountInfo instances and converts them to and from JSON. Create and WithNewCredentials
 * both end in the AccountInfo constructor. WithNewCredentials copies every field of an existing
 * account and replaces only the credentials. Reading JSON needs the converter in
 * DeserializationSettings to turn the nested credentials object into a concrete
 * PostFinanceCredentials.
 */
using Quanotra.Payment.Base.Utils;
using Quanotra.Payment.Model.Account;
using Quanotra.Payment.Model.Account.Factories;
using Quanotra.Payment.Model.Implementation.Utils;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System.Globalization;

namespace Quanotra.Payment.Model.Implementation.Account.Factories
{
    class AccountInfoFactory : IAccountInfoFactory, IJsonSerializable<IAccountInfo>
    {
        /// <summary>
        /// Json.NET cannot instantiate the IPostFinanceCredentials-typed member by itself, so this
        /// converter maps it to PostFinanceCredentials. The invariant culture keeps parsing
        /// independent of the machine locale.
        /// </summary>
        readonly JsonSerializerSettings DeserializationSettings = new JsonSerializerSettings
        {
            Converters = new JsonConverter[]
                {
                    new BusinessElementConverter<IPostFinanceCredentials, PostFinanceCredentials>()
                },
            Culture = CultureInfo.InvariantCulture
        };

        public IAccountInfo Create(string iban,
                                   string title,
                                   string description,
                                   TransmissionModes transmissionMode,
                                   string accountingAccount,
                                   string fileOutputPath,
                                   string fileInputPath,
                                   IPostFinanceCredentials postFinanceCredentials)
        {
            return new AccountInfo(iban, title, description, transmissionMode, accountingAccount, fileOutputPath, fileInputPath, postFinanceCredentials);
        }

        public IAccountInfo WithNewCredentials(IAccountInfo accountInfo, IPostFinanceCredentials newCredentials)
        {
            return Create(accountInfo.Iban, accountInfo.Title, accountInfo.Description, accountInfo.TransmissionMode, accountInfo.AccountingAccount,
                          accountInfo.FileOutputPath, accountInfo.FileInputPath, newCredentials);
        }

        public IAccountInfo CreateFromJson(string accountJson)
        {
            return JsonConvert.DeserializeObject<AccountInfo>(accountJson, this.DeserializationSettings);
        }

        /// <summary>
        /// Uses default Json.NET settings, so TransmissionMode is written as its numeric value and
        /// null properties are kept in the output.
        /// </summary>
        public string ExportToJson(IAccountInfo account)
        {
            return JsonConvert.SerializeObject(account);
        }
    }
}
