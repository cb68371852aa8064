/*
 * Fixed local instrument code strings, one per property. Each getter returns the same literal on
 * every read, so values compare with plain string equality.
 */
namespace Quanotra.Payment.Business.Payment
{
    public static class LocalInstruments
    {
        public static string Ch01
        {
            get { return "CH01"; }
        }

        public static string Ch02
        {
            get { return "CH02"; }
        }

        public static string Ch03
        {
            get { return "CH03"; }
        }

        public static string Cpp
        {
            get { return "CPP"; }
        }
    }
}
