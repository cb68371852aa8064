/*
 * Fixed service level code strings. The property names differ from the literals: for example,
 * Priority returns "PRPT" and Urgent returns "URGP".
 */
namespace Quanotra.Payment.Business.Payment
{
    public static class ServiceLevels
    {
        public static string Sepa
        {
            get { return "SEPA"; }
        }

        public static string Priority
        {
            get { return "PRPT"; }
        }

        public static string SameDay
        {
            get { return "SDVA"; }
        }

        public static string Urgent
        {
            get { return "URGP"; }
        }
    }
}
