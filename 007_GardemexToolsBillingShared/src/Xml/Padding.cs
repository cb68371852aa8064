/*
 * Two padding modes: zeroes added on the left, or spaces on the right.
 */
namespace Gardemex.Tools.Billing.Shared.Xml
{
    public enum Padding
    {
        LeftZeroes,
        RightSpaces,
    }
}
