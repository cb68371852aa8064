/*
 * Recognises file formats by file name alone. Each format maps to an extension regex, built once
 * in a static table, and the extension methods test an IFile's name against one entry or all of
 * them. The six XML formats share a single pattern, so one name can match several formats and the
 * name cannot tell them apart.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;

using Quanotra.Payment.Base.Utils;

namespace Quanotra.Payment.Business.Format
{
    public static class FormatExtensions
    {
        /// <summary>
        /// Every FileFormats member has an entry here; a missing one would make the indexer in
        /// IsOfType throw KeyNotFoundException. Extensions match only all-lower or all-upper case,
        /// so "a.Xml" fails.
        /// </summary>
        private static Dictionary<FileFormats, Regex> FileNamePatterns =
            new Dictionary<FileFormats, Regex>()
            {
                { FileFormats.Pain001, ConstructFilePatternRegex("xml|XML") },
                { FileFormats.Pain002, ConstructFilePatternRegex("xml|XML") },
                { FileFormats.Pain008, ConstructFilePatternRegex("xml|XML") },
                { FileFormats.Camt052, ConstructFilePatternRegex("xml|XML") },
                { FileFormats.Camt053, ConstructFilePatternRegex("xml|XML") },
                { FileFormats.Camt054, ConstructFilePatternRegex("xml|XML") },
                { FileFormats.Tiff, ConstructFilePatternRegex("tiff|TIFF") },
                { FileFormats.V11, ConstructFilePatternRegex("v11|bvr|esr|V11|BVR|ESR") },
                { FileFormats.Dta, ConstructFilePatternRegex("dta|DTA|txt|TXT") },
                { FileFormats.TarGz, ConstructFilePatternRegex("tar\\.gz|TAR\\.GZ") },
                { FileFormats.Zip, ConstructFilePatternRegex("zip|ZIP") }
            };

        public static bool IsOfType(this IFile file, FileFormats format)
        {
            // Anchored on the whole name. For example, "stmt.xml.OLD" succeeds for Pain001 through
            // the optional old suffix. A null FileName makes Regex.Match throw.
            return FileNamePatterns[format].Match(file.FileName).Success;
        }

        public static bool IsSupported(this IFile file)
        {
            // True as soon as any format's pattern matches, since Any stops at the first hit. A
            // ".txt" name counts as supported because the Dta pattern accepts it.
            return FileNamePatterns
                .Where
                (
                    pattern =>
                        file.IsOfType(pattern.Key)
                )
                .Any();
        }

        private static Regex ConstructFilePatternRegex(string extensions)
        {
            // Lets archived copies such as "pay.zip.old" still be recognised under their real
            // extension.
            var oldSuffixPattern = @"(\.(old|OLD))?";
            // With "zip|ZIP" this yields ^.+\.(zip|ZIP)(\.(old|OLD))?$. The ".+" needs at least
            // one character before the dot, so ".zip" alone does not match.
            return new Regex
            (
                string.Format
                (
                    CultureInfo.InvariantCulture,
                    @"^.+\.({0}){1}$",
                    extensions,
                    oldSuffixPattern
                )
            );
        }
    }
}
