/*
 * Parses a string into enum T, ignoring case; a name that matches no member throws
 * ArgumentException.
 */
using System;

namespace Quanotra.Payment.Base.Extensions
{
    public static class EnumExtensions
    {
        public static T ToEnum<T>(this string value)
        {
            return (T)Enum.Parse(typeof(T), value, true);
        }
    }
}
