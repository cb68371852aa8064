/*
 * Holds one PostFinance login as three strings set once in the constructor; none are checked, so
 * null or empty values are stored as given.
 */
using Quanotra.Payment.Model.Account;

namespace Quanotra.Payment.Model.Implementation.Account
{
    class PostFinanceCredentials : IPostFinanceCredentials
    {
        public PostFinanceCredentials(string eFinanceNumber, string user, string password)
        {
            this.EFinanceNumber = eFinanceNumber;
            this.User = user;
            this.Password = password;
        }

        public string EFinanceNumber { get; }

        public string User { get; }

        public string Password { get; }
    }
}
