/*
 * Carries the finance number, user id and password for a password or mobile login, and tags itself
 * with ServerDestinations.PostFinance through the base class. PostFinanceSigner requires this
 * concrete type and validates only the finance number and the password.
 */
namespace Quanotra.Payment.Transmission.Implementation.PostFinance
{
    using Quanotra.Payment.Transmission.Implementation.Login;
    using Quanotra.Payment.Transmission.Login;

    internal class PostFinanceLoginCredentials : LoginCredentials, ILoginCredentials
    {
        public PostFinanceLoginCredentials(string financeNumber, string userId, string password) : base(ServerDestinations.PostFinance)
        {
            this.FinanceNumber = financeNumber;
            this.UserId = userId;
            this.Password = password;
        }

        public string FinanceNumber { get; }
        public string UserId { get; }
        public string Password { get; }
    }
}
