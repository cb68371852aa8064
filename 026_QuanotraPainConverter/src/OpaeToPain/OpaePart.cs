/*
 * Holds one OPAE line, which is rejected at construction if it is null or not 700 characters long,
 * and gives subclasses fixed-position reads of it.
 */
namespace Quanotra.Pain.Converter.OpaeToPain
{
    using System.Collections.Generic;
    using Quanotra.Common.Support.Extensions;
    using Converter = Quanotra.Pain.Converter.Tools.Converter;

    internal abstract class OpaePart
    {
        private readonly string data;

        protected OpaePart(string data)
        {
            data.ThrowIfNull("data");
            data.ThrowIf(d => d.Length != 700 , "Invalid data");
            this.data = data;
            this.data = data;
        }

        protected string GetTextAt(int index, int length)
        {
            return this.data.Substring(index, length);
        }

        /// <summary>
        /// Reads nbLines consecutive slices of equal width, trims trailing whitespace and skips
        /// blank slices; index 402 with 4 lines of 35 reads offsets 402, 437, 472 and 507.
        /// </summary>
        protected IEnumerable<string> GetLinesAt(int index, int nbLines, int length)
        {
            for (var i = 0; i < nbLines; i++)
            {
                var localIndex = index + (i * length);
                var line = this.GetTextAt(localIndex, length).TrimEnd(new char[0]);
                if (Converter.IsNullOrWhiteSpace(line))
                {
                    continue;
                }

                yield return line;
            }
        }
    }
}
