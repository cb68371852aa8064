/*
 * Supplies two-letter language codes as static get-only properties, so each code reads as a
 * constant string that callers cannot reassign.
 */
namespace Quanotra.Payment.Base.Config
{
    public class Languages
    {
        public static string French
        {
            get { return "Fr"; }
        }

        public static string German
        {
            get { return "De"; }
        }

        public static string English
        {
            get { return "En"; }
        }

        public static string Italian
        {
            get { return "It"; }
        }
    }
}
