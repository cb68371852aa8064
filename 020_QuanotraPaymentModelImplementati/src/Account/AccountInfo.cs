/*
 * Immutable account settings: the constructor copies each argument into a get-only property, so an
 * instance never changes after it is built. Swapping the credentials therefore means building a
 * new object, as AccountInfoFactory.WithNewCredentials does. Json.NET deserialization also goes
 * through this constructor and matches JSON property names to its parameter names.
 */
using Quanotra.Payment.Model.Account;
using Quanotra.Payment.Model.Payment;

namespace Quanotra.Payment.Model.Implementation.Account
{
    class AccountInfo : IAccountInfo
    {
        /// <summary>
        /// Parameter names must stay aligned with the property names, because reading JSON binds
        /// each field to this constructor by name.
        /// </summary>
        public AccountInfo(
            string iban,
            string title,
            string description,
            TransmissionModes transmissionMode,
            string accountingAccount,
            string fileOutputPath,
            string fileInputPath,
            IPostFinanceCredentials postFinanceCredentials
            )
        {
            this.Iban = iban;
            this.Title = title;
            this.Description = description;
            this.TransmissionMode = transmissionMode;
            this.AccountingAccount = accountingAccount;
            this.FileOutputPath = fileOutputPath;
            this.FileInputPath = fileInputPath;
            this.PostFinanceCredentials = postFinanceCredentials;
        }

        public string Iban { get; }
        public string Title { get; }
        public string Description { get; }
        public TransmissionModes TransmissionMode { get; }
        public string AccountingAccount { get; }
        public string FileOutputPath { get; }
        public string FileInputPath { get; }
        public IPostFinanceCredentials PostFinanceCredentials { get; }
    }
}
