/*
 * Maps each of the four AdviceModes values to its three-letter code, such as SingleAdvice to
 * "SIA"; any other value falls to the default branch.
 */
using System;
using Quanotra.Payment.Model.Payment;

namespace Quanotra.Payment.Business.Implementation.Payment.Generation
{
    internal static class AdviceModeExtensions
    {
        public static string Convert(this AdviceModes mode)
        {
            switch (mode)
            {
                case AdviceModes.NoAdvice:
                    return "NOA";
                case AdviceModes.SingleAdvice:
                    return "SIA";
                case AdviceModes.CollectiveAdviceWithDetails:
                    return "CWD";
                case AdviceModes.CollectiveAdviceWithNoDetails:
                    return "CND";
                default:
                    // Returns null instead of throwing, so a caller that writes the code must
                    // handle the null itself.
                    return null;
            }
        }
    }
}
