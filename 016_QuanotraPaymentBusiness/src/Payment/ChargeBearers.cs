/*
 * Fixed charge bearer code strings. Each property returns a constant literal, so callers compare
 * the results with ordinary string equality.
 */
namespace Quanotra.Payment.Business.Payment
{
    public static class ChargeBearers
    {
        public static string BorneByDebtor
        {
            get { return "DEBT"; }
        }

        public static string BorneByCreditor
        {
            get { return "CRED"; }
        }

        public static string Shared
        {
            get { return "SHAR"; }
        }

        public static string Slev
        {
            get { return "SLEV"; }
        }
    }
}
