/*
 * Keeps each account as one JSON file named by its IBAN under an "Accounts" folder in the per-user
 * store. The PostFinance password is encrypted before writing and decrypted on reading. Every file
 * path comes from GetPath, which checks the IBAN as a file name and against an
 * uppercase-alphanumeric pattern before joining it to the folder. Add, modify and remove look up
 * whether the file exists before acting. In those methods and in delete-all, store failures are
 * rethrown as EngineOperationException. Encryption and decryption build the same salt from stored
 * plain fields, so a record written here can be read back here.
 */
using Quanotra.Payment.Base;
using Quanotra.Payment.Base.Config;
using Quanotra.Payment.Base.Crypto;
using Quanotra.Payment.Base.Extensions;
using Quanotra.Payment.Base.Utils;
using Quanotra.Payment.Engine.Account;
using Quanotra.Payment.Engine.Exceptions;
using Quanotra.Payment.Engine.Implementation.Utils;
using Quanotra.Payment.Model.Account;
using Quanotra.Payment.Model.Account.Factories;
using Quanotra.Payment.Storage.Exceptions;
using Quanotra.Payment.Storage.File;
using Quanotra.Payment.Storage.Store;
using System.Collections.Generic;
using System.Globalization;
using System.Text.RegularExpressions;

namespace Quanotra.Payment.Engine.Implementation.Account
{
    /// <summary>
    /// Implementation of <see cref="IAccountInfoEngine"/>
    /// </summary>
    internal class AccountInfoEngine : Engine, IAccountInfoEngine
    {
        /// <summary>
        /// Accepts only one or more uppercase letters and digits, so "CH93 0076" (space) or
        /// "ch930076" (lowercase) is rejected and callers must normalize the IBAN first.
        /// </summary>
        private static readonly Regex IbanPattern = new Regex(@"^[A-Z0-9]+$");

        public AccountInfoEngine(IStore store) : base(store)
        {
        }

        public override void Dispose()
        {

        }

        #region IAccountInfoEngine Members

        /// <summary>
        /// IBANs already stored are skipped, not reported as errors, so the result lists only newly
        /// written ones. A second copy of the same IBAN in one call is also skipped, because the
        /// first copy's file now exists. A failure aborts the loop with earlier accounts already
        /// written.
        /// </summary>
        public IEnumerable<string> AddAccountsInfos(IUserConfig config, params IAccountInfo[] accountsInfos)
        {
            var ibans = new List<string>();

            var accountInfoFactory = InterfaceProvider.Provide<IAccountInfoFactory>();

            foreach (var accountInfo in accountsInfos)
            {
                try
                {
                    if (!AccountInfoExists(config, accountInfo.Iban))
                    {
                        // Null credentials pass through as null; otherwise only the password is
                        // replaced by its encrypted form before export.
                        var credentials = GetEncryptedCredentials(accountInfo.PostFinanceCredentials);
                        var accountInfoToStore = accountInfoFactory.WithNewCredentials(accountInfo, credentials);

                        var accountJson = accountInfoFactory.ExportToJson(accountInfoToStore);
                        Store.WriteFile(config, GetPath(config, accountInfo.Iban), accountJson.ToUTF8Bytes());

                        ibans.Add(accountInfo.Iban);
                    }
                }
                catch (StoreException e)
                {
                    throw new EngineOperationException(
                        string.Format(CultureInfo.InvariantCulture, "Could not add the account with IBAN {0}", accountInfo.Iban), EngineOperationException.Errors.CouldNotAddAccountInfo, e);
                }
            }

            return ibans;
        }

        /// <summary>
        /// Overwrites the whole record but refuses to create one or change the IBAN, since the IBAN
        /// is the file name. Both refusals throw EngineOperationException directly; only
        /// StoreException is rewrapped.
        /// </summary>
        public void ModifyAccountInfo(IUserConfig config, string iban, IAccountInfo newAccountInfo)
        {
            try
            {
                if (!AccountInfoExists(config, iban))
                {
                    throw new EngineOperationException("Account does not exist", EngineOperationException.Errors.AccountInfoDoesNotExist);
                }

                if (iban != newAccountInfo.Iban)
                {
                    throw new EngineOperationException(
                        string.Format(CultureInfo.InvariantCulture, "IBAN missmatch between {0} and {1}", iban, newAccountInfo.Iban), EngineOperationException.Errors.AccountIbanMissmatch);
                }

                var accountInfoFactory = InterfaceProvider.Provide<IAccountInfoFactory>();

                var credentials = GetEncryptedCredentials(newAccountInfo.PostFinanceCredentials);
                var accountInfoToStore = accountInfoFactory.WithNewCredentials(newAccountInfo, credentials);

                var accountJson = accountInfoFactory.ExportToJson(accountInfoToStore);
                Store.WriteFile(config, GetPath(config, iban), accountJson.ToUTF8Bytes());
            }
            catch (StoreException e)
            {
                throw new EngineOperationException(
                    string.Format(CultureInfo.InvariantCulture, "Could not modify the account with IBAN {0}", iban), EngineOperationException.Errors.CouldNotModifyAccountInfo, e);
            }
        }

        /// <summary>
        /// IBANs with no stored file are ignored, so the returned list holds just the ones actually
        /// removed.
        /// </summary>
        public IEnumerable<string> RemoveAccountsInfos(IUserConfig config, params string[] ibans)
        {
            var deletedIbans = new List<string>();

            foreach (var iban in ibans)
            {
                try
                {
                    if (AccountInfoExists(config, iban))
                    {
                        Store.RemoveFile(config, GetPath(config, iban));
                        deletedIbans.Add(iban);
                    }
                }
                catch (StoreException e)
                {
                    throw new EngineOperationException(
                        string.Format(CultureInfo.InvariantCulture, "Could not remove the account with IBAN {0}", iban), EngineOperationException.Errors.CouldNotRemoveAccountInfo, e);
                }
            }

            return deletedIbans;
        }

        public void DeleteAllAccountsInfos(IUserConfig config)
        {
            try
            {
                // Drops the whole container folder in one call instead of removing files one by
                // one.
                Store.DeleteFolder(config, GetContainerPath());
            }
            catch (StoreException e)
            {
                throw new EngineOperationException("Could not delete all accounts", EngineOperationException.Errors.CouldNotRemoveAccountInfo, e);
            }
        }

        /// <summary>
        /// Because GetPath uses the IBAN itself as the file name, the folder's file names are the
        /// IBAN list. Store errors here are not rewrapped.
        /// </summary>
        public IEnumerable<string> GetIbans(IUserConfig config)
        {
            return Store.GetAllFilesNames(config, GetContainerPath());
        }

        public IAccountInfo GetAccountInfo(IUserConfig config, string iban)
        {
            var accountInfoFactory = InterfaceProvider.Provide<IAccountInfoFactory>();

            // No existence check or exception wrapping happens here, so whatever the store does
            // for a missing file reaches the caller unchanged.
            var content = Store.GetFileContent(config, GetPath(config, iban)).Content;
            var storedAccountInfo = accountInfoFactory.CreateFromJson(content.ToUTF8String());
            var credentials = GetDecryptedCredentials(storedAccountInfo.PostFinanceCredentials);

            return accountInfoFactory.WithNewCredentials(storedAccountInfo, credentials);
        }

        public bool AccountInfoExists(IUserConfig config, string iban)
        {
            return Store.FileDoesExist(config, GetPath(config, iban));
        }

        #endregion

        #region Helpers

        private IPostFinanceCredentials GetEncryptedCredentials(IPostFinanceCredentials credentials)
        {
            if (credentials == null)
            {
                return null;
            }

            // For number "123" and user "bob" the salt is "123bob"; with a null user it is "123".
            // Both fields are stored in plain form, so the salt can be rebuilt on read. Changing
            // either field without re-encrypting would make the password undecryptable.
            var salt = credentials.EFinanceNumber + (credentials.User ?? "");
            var encryptedPassword = InterfaceProvider.Provide<ISymmetricEncryption>().EncryptString(credentials.Password, salt);

            return InterfaceProvider.Provide<IPostFinanceCredentialsFactory>().Create(credentials.EFinanceNumber, credentials.User, encryptedPassword);
        }

        private IPostFinanceCredentials GetDecryptedCredentials(IPostFinanceCredentials credentials)
        {
            if (credentials == null)
            {
                return null;
            }

            // Must be built exactly as in GetEncryptedCredentials, or decryption gets a different
            // salt.
            var salt = credentials.EFinanceNumber + (credentials.User ?? "");
            var decryptedPassword = InterfaceProvider.Provide<ISymmetricEncryption>().DecryptString(credentials.Password, salt);

            return InterfaceProvider.Provide<IPostFinanceCredentialsFactory>().Create(credentials.EFinanceNumber, credentials.User, decryptedPassword);
        }

        private string GetPath(IUserConfig config, string element)
        {
            // Validation runs for every path, including reads and existence checks, so an invalid
            // IBAN throws even from AccountInfoExists instead of returning false.
            StorageUtils.Instance.CheckFileName(config, element);
            if (!IbanPattern.Match(element).Success)
            {
                throw new EngineOperationException(string.Format(CultureInfo.InvariantCulture, "The IBAN {0} is not valid", element), EngineOperationException.Errors.InvalidElement);
            }

            return InterfaceProvider.Provide<IFileSystem>().CombinePath(GetContainerPath(), element);
        }

        private string GetContainerPath()
        {
            // Shared by the per-account paths and the folder-wide listing and delete; renaming it
            // would leave existing records unreachable.
            return "Accounts";
        }

        #endregion
    }
}
