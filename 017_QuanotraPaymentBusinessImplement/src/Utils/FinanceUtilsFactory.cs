/*
 * Gives each caller a new checker per number kind; the six checkers keep only static patterns and
 * no instance state, so creating one per call is cheap and nothing is shared between callers.
 */
using Quanotra.Payment.Business.Utils;

namespace Quanotra.Payment.Business.Implementation.Utils
{
    internal sealed class FinanceUtilsFactory : IFinanceUtilsFactory
    {
        public IFinanceUtils CreateBankCodeUtils()
        {
            return new BankCodeUtils();
        }

        public IFinanceUtils CreateBicUtils()
        {
            return new BicUtils();
        }

        public IFinanceUtils CreateCreditorReferenceUtils()
        {
            return new CreditorReferenceUtils();
        }

        public IFinanceUtils CreateIbanUtils()
        {
            // IbanUtils.Generate returns the compacted number only when it passes the mod 97
            // check.
            return new IbanUtils();
        }

        public IFinanceUtils CreatePostalAccountUtils()
        {
            return new PostalAccountUtils();
        }

        public IFinanceUtils CreateReferenceNumberUtils()
        {
            return new ReferenceNumberUtils();
        }
    }
}
