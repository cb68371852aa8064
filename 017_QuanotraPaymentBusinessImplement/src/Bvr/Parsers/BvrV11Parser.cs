/*
 * Reads V11 files and turns their records into BVR notifications. Each file is decoded as
 * Windows-1252, hashed with SHA-256 to form a file id, and split into records. Records starting
 * with "99" or "98" are dropped, and each remaining record gets a running index and is built by
 * V11Generator as type 3 when it is at most 128 characters long and as type 4 otherwise. A file
 * that throws is reported by name and logged, and the other files are still processed. When the
 * content holds no line breaks, records are cut out by inspecting the content: type 4 records are
 * 200 characters and show "CHF" or "EUR" at offset 42, while a type 3 length is chosen by looking
 * for a plausible next header.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

using Quanotra.Payment.Base;
using Quanotra.Payment.Base.Config;
using Quanotra.Payment.Base.Crypto;
using Quanotra.Payment.Base.Extensions;
using Quanotra.Payment.Base.Utils;
using Quanotra.Payment.Model.Bvr;
using Quanotra.Payment.Storage.Log;

namespace Quanotra.Payment.Business.Implementation.Bvr.Parsers
{
    internal class BvrV11Parser
    {
        /// <summary>
        /// Allowed characters for the first three positions of a type 3 header; a position counts
        /// as the next header only when each digit is in its set, e.g. "002" matches and "003" does
        /// not.
        /// </summary>
        private readonly string[] Type3TransactionTypeDigit1 = { "0", "1", "9" };
        private readonly string[] Type3TransactionTypeDigit2 = { "0", "1", "2", "3", "9" };
        private readonly string[] Type3TransactionTypeDigit3 = { "2", "5", "8", "9" };

        public Tuple<IEnumerable<IBvrNotification>, IEnumerable<string>> Parse(
            IUserConfig config,
            IEnumerable<IFile> files)
        {
            var bvrs = new List<IBvrNotification>();
            var bvrFilenameErrors = new List<string>();

            foreach (var file in files)
            {
                try
                {
                    // Any exception while parsing a file drops all of that file's records and
                    // records its name, while records from earlier files are kept.
                    bvrs = bvrs.Concat(this.ParseFile(config, file)).ToList();
                }
                catch (Exception)
                {
                    bvrFilenameErrors.Add(file.FileName);

                    InterfaceProvider.Provide<ILogger>().WriteLine(
                        config,
                        string.Format(
                            CultureInfo.InvariantCulture,
                            "Business::Bvr - File {0} does not have a valid v11 format and is ignored",
                            file.FileName));
                }
            }

            // Item1 holds the notifications and Item2 holds the names of the files that failed.
            return new Tuple<IEnumerable<IBvrNotification>, IEnumerable<string>>(bvrs, bvrFilenameErrors);
        }

        /// <summary>
        /// Parse a file containing BVRs v11
        /// </summary>
        private IEnumerable<IBvrNotification> ParseFile(IUserConfig config, IFile file)
        {
            string content = file.Content.ToWin1252String();
            var encoder = InterfaceProvider.Provide<IHashEncoder>();
            // The id is derived from the decoded content, so two files with identical content
            // produce identical notification ids.
            string fileId = encoder.EncodeWithSha256(content);

            var aggregationSeed = new Tuple<int, IEnumerable<IBvrNotification>>(
                0,
                new List<IBvrNotification>());

            // A non-empty record shorter than two characters makes Substring throw, and Parse then
            // reports the whole file as invalid.
            return ParseLines(content)
                .Where(line => !string.IsNullOrEmpty(line) && line.Substring(0, 2) != "99" && line.Substring(0, 2) != "98")
                .Aggregate(
                    aggregationSeed,
                    (acc, line) =>
                    {
                        // The counter only advances for records kept by the filter, so the index
                        // counts kept records, not raw positions in the file.
                        var nextIndex = acc.Item1;
                        var previousBvrs = acc.Item2;

                        var currentBvrs = new List<IBvrNotification> { ParseLine(config, fileId, nextIndex, line) };
                        return new Tuple<int, IEnumerable<IBvrNotification>>(nextIndex + 1, previousBvrs.Concat(currentBvrs));
                    })
                .Item2;
        }

        /// <summary>
        /// Parse lines of given content
        /// </summary>
        /// <param name="content">File content</param>
        /// <returns>Lines of the file content</returns>
        /// <remarks>
        /// Supports the case where newlines are "\r\n" and where newlines are "\n",
        /// to account for the fact that we don't know on which platform we will be deployed.
        /// </remarks>
        private IEnumerable<string> ParseLines(string content)
        {
            // After "\n" is removed, each "\r" becomes "\r\n", so "\r\n" separators survive;
            // content separated only by "\n" collapses into one string and is later split by
            // record length.
            content = content.Replace("\n", string.Empty).Replace("\r", "\r\n");
            var lines = content.Split(new[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries);

            // A single remaining string is treated as unseparated content and cut into records by
            // length detection.
            if (lines.Count() == 1)
            {
                lines = this.ExtractLines(lines.ElementAt(0)).ToArray();
            }

            return lines;
        }

        private IEnumerable<string> ExtractLines(string content)
        {
            var currentIndex = 0;

            while (currentIndex < content.Length)
            {
                // The type 4 check looks only at the first 50 characters; e.g. 300 characters
                // starting with a type 4 record yield 200 characters, then the remaining 100 as
                // one record.
                var transactionLength = this.IsType4(content.Substring(currentIndex, Math.Min(50, content.Length - currentIndex))) ? 200 : this.GetCurrentType3TransactionLength(content.Substring(currentIndex));
                var startIndex = currentIndex;
                currentIndex += transactionLength;

                yield return content.Substring(startIndex, transactionLength);
            }
        }

        /// <summary>
        /// Candidate lengths are tried in ascending order, and the first one followed by a
        /// recognizable header wins; if none matches, the rest of the content becomes one record.
        /// </summary>
        private int GetCurrentType3TransactionLength(string content)
        {
            if (this.IsNextHeaderRecognized(content, 98))
            {
                return 98;
            }

            if (this.IsNextHeaderRecognized(content, 100))
            {
                return 100;
            }

            if (this.IsNextHeaderRecognized(content, 126))
            {
                return 126;
            }

            if (this.IsNextHeaderRecognized(content, 128))
            {
                return 128;
            }

            return content.Length;
        }

        private bool IsNextHeaderRecognized(string content, int startIndex)
        {
            // At least three characters are needed at the candidate offset; if the type 3 digit
            // test fails, a type 4 record starting there also counts as a header.
            if (content.Length >= startIndex + 3)
            {
                var digit1 = content.Substring(startIndex, 1);
                var digit2 = content.Substring(startIndex + 1, 1);
                var digit3 = content.Substring(startIndex + 2, 1);

                if (this.Type3TransactionTypeDigit1.Contains(digit1) && this.Type3TransactionTypeDigit2.Contains(digit2) && this.Type3TransactionTypeDigit3.Contains(digit3))
                {
                    return true;
                }

                return this.IsType4(content.Substring(startIndex));
            }

            return false;
        }

        /// <summary>
        /// Lines shorter than 45 characters can never be type 4, because the currency code is read
        /// at positions 42 to 44.
        /// </summary>
        private bool IsType4(string line)
        {
            if (line.Length < 45)
            {
                return false;
            }

            var value = line.Substring(42, 3);

            if (value == "CHF" || value == "EUR")
            {
                return true;
            }

            return false;
        }

        private IBvrNotification ParseLine(IUserConfig config, string fileId, int lineNo, string line)
        {
            // We use the file hash and the line number as the ID of the thing.
            string lineId = fileId + '-' + lineNo.ToString();

            // The 128-character limit separates the two layouts, e.g. a 200-character record goes
            // to the type 4 generator.
            return line.Length <= 128 ?
                new V11Generator().GenerateFromType3Line(config, lineId, line) :
                new V11Generator().GenerateFromType4Line(config, lineId, line);
        }
    }
}
