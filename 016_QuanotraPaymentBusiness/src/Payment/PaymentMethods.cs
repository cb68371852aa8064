/*
 * Fixed payment method code strings, each returned as a constant literal by its property.
 */
namespace Quanotra.Payment.Business.Payment
{
    public static class PaymentMethods
    {
        public static string Tra
        {
            get { return "TRA"; }
        }

        public static string Trf
        {
            get { return "TRF"; }
        }

        public static string Chk
        {
            get { return "CHK"; }
        }
    }
}
