/*
 * Exposes a fixed bank code type string; every read returns the same literal.
 */
namespace Quanotra.Payment.Business.Payment
{
    public static class BankCodeTypes
    {
        public static string Switzerland
        {
            get { return "CHBCC"; }
        }
    }
}
