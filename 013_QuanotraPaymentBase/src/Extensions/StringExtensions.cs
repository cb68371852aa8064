using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Quanotra.Payment.Base.Extensions
{
    /// <summary>
    /// Character-level helpers for strings. A null input gives null back.
    /// </summary>
    public static class StringExtensions
    {
        /// <summary>
        /// mimics F#'s List.last()
        /// Returns the last element of a <c>string</c>
        /// Returns an empty string if the input is an empty string
        /// </summary>
        public static string Last(this string element)
        {
            if (element == null)
            {
                return null;
            }
            else
            {
                return element.Length == 0 ? "" : element[element.Length - 1].ToString();
            }
        }

        /// <summary>
        /// mimics F#'s List.head()
        /// Returns the first element of a <c>string</c>
        /// Returns an empty string if the input is an empty string
        /// </summary>
        public static string Head(this string element)
        {
            if (element == null)
            {
                return null;
            }
            else
            {
                return element.Length == 0 ? "" : element[0].ToString();
            }
        }

        /// <summary>
        /// mimics F#'s List.tail()
        /// Returns a <c>string</c> without its first element
        /// Returns an empty string if the input is an empty string
        /// </summary>
        public static string Tail(this string element)
        {
            if (element == null)
            {
                return null;
            }
            else
            {
                return element.Length <= 1 ? "" : element.Substring(1);
            }
        }

        /// <summary>
        /// Returns a <c>string</c> without its last element
        /// Returns an empty string if the input is an empty string
        /// </summary>
        public static string TailFromEnd(this string element)
        {
            if (element == null)
            {
                return null;
            }
            else
            {
                return element.Length <= 1 ? "" : element.Substring(0, element.Length - 1);
            }
        }

        /// <summary>
        /// A null input gives an empty list. Zero chunk size throws.
        /// </summary>
        public static IEnumerable<string> SplitIntoChunks(this string element, int chunkSize)
        {
            if (element == null)
            {
                return new List<string>();
            }
            else if (chunkSize == 0)
            {
                throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, "Chunk size incorrect: {0}", chunkSize));
            }
            else if (chunkSize > element.Length)
            {
                // A chunk size larger than the text returns the whole text as one chunk.
                return new List<string> { element };
            }
            else
            {
                // Any remainder is dropped, e.g. "abcde" with size 2 gives "ab" and "cd".
                return Enumerable.Range(0, element.Length / chunkSize)
                  .Select(i => element.Substring(i * chunkSize, chunkSize))
                  .ToList();
            }
        }

        /// <summary>
        /// Counts occurrences that do not overlap, e.g. "aaa" with "aa" gives (3-1)/2 = 1.
        /// </summary>
        public static int Occurs(this string element, string subStr)
        {
            return (element.Length - element.Replace(subStr, "").Length) / subStr.Length;
        }
    }
}
