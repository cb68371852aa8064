/*
 * Fixed three-letter currency code strings for Swiss francs and euros, returned as constant
 * literals.
 */
namespace Quanotra.Payment.Business.Payment
{
    public static class CurrencyCodes
    {
        public static string SwissFranc
        {
            get { return "CHF"; }
        }

        public static string Euro
        {
            get { return "EUR"; }
        }
    }
}
