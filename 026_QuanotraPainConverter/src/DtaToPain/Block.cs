/*
 * Reads a Windows-1252 text file line by line and wraps each 128-character line in a Block, from
 * which fixed-position substrings are taken. ReadBlocks checks its argument at once and hands off
 * to an iterator, so the file is opened only when the result is enumerated and is closed when
 * enumeration ends.
 */
namespace Quanotra.Pain.Converter.DtaToPain
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Text;
    using Quanotra.Common.Support.Extensions;

    internal sealed class Block
    {
        private static readonly int blockLength = 128;
        private readonly string data;

        private Block(string data)
        {
            this.data = data;
        }

        /// <summary>
        /// Rejects a start outside 0..127 and any range running past the 128th character before
        /// calling Substring; index 120 with length 8 is allowed, but length 9 throws.
        /// </summary>
        public string GetStringAt(int index, int length)
        {
            index.ThrowIf(i => i < 0, "index is out of bounds");
            index.ThrowIf(i => i >= blockLength, "index is out of bounds");
            length.ThrowIf(l => l < 0, "length is out of bounds");
            length.ThrowIf(l => (index + l) > blockLength, "length is out of bounds");

            return this.data.Substring(index, length);
        }

        public static IEnumerable<Block> ReadBlocks(FileInfo file)
        {
            file.ThrowIfNull("file");

            return ReadBlocksWorker(file);
        }

        private static IEnumerable<Block> ReadBlocksWorker(FileInfo file)
        {
            string path = file.FullName;
            var windows1252 = Encoding.GetEncoding("Windows-1252");
            using (var reader = new StreamReader(path, windows1252))
            {
                var line = reader.ReadLine();
                while (line != null)
                {
                    // A line of any other length stops the enumeration with a FormatException, and
                    // blocks already yielded stay with the caller.
                    if (line.Length != blockLength)
                    {
                        throw new FormatException("Invalid file length. It should be a multiple of 128 chars.");
                    }
                    
                    yield return new Block(line);
                    line = reader.ReadLine();
                }
            }
        }
    }
}
