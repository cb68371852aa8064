namespace Gardemex.Tools.Billing.Shared.Messages
{
    /// <summary>
    /// This class is holding the possible languages as integers.
    /// These integers are used to access the correct arrays.
    /// </summary>
    public class UserLanguages
    {
        /// <summary>
        /// These values index the message arrays in UserMessage.Get, so the array order must match
        /// them.
        /// </summary>
        public const int English = 0;
        public const int French = 1;
        public const int German = 2;
        public const int Italian = 3;
    }
}
