/*
 * Declares how account settings are built and replaced. IAccountInfo exposes only getters, so
 * Create assembles every field at once, and WithNewCredentials returns an IAccountInfo carrying
 * the replacement IPostFinanceCredentials.
 */
using Quanotra.Payment.Base.Utils;

namespace Quanotra.Payment.Model.Account.Factories
{
    public interface IAccountInfoFactory : IJsonSerializable<IAccountInfo>
    {
        IAccountInfo Create(
            string iban,
            string title,
            string description,
            TransmissionModes transmissionMode,
            string accountingAccount,
            string fileOutputPath,
            string fileInputPath,
            IPostFinanceCredentials postFinanceCredentials
        );

        /// <summary>
        /// The caller must use the returned object, because the interface offers no setter for
        /// PostFinanceCredentials on the passed accountInfo.
        /// </summary>
        IAccountInfo WithNewCredentials(IAccountInfo accountInfo, IPostFinanceCredentials newCredentials);
    }
}
