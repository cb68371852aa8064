/*
 * Extracts files from gzip-compressed tar archives held in memory, returning each non-directory
 * entry as a File named by its path inside the archive. Extract checks the name against the tar.gz
 * pattern, then drains a lazy reader into a list. Unarchive is Extract with no extension filter,
 * so it returns every file entry.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Quanotra.Payment.Base.Utils;
using ICSharpCode.SharpZipLib.GZip;
using ICSharpCode.SharpZipLib.Tar;

namespace Quanotra.Payment.Base.Win32.Utils
{
    /// <summary>
    /// <see cref="IArchiver"/> implementation for the Quanotra system.
    /// </summary>
    internal class Archiver : IArchiver
    {
        /// <summary>
        /// Matches names ending in .tar.gz or .TAR.GZ, optionally followed by .old or .OLD. For
        /// example, "log.tar.gz.old" matches, while "log.Tar.gz" and "log.tgz" do not.
        /// </summary>
        private static readonly Regex TargGzPattern = new Regex(@"^.+\.(tar\.gz|TAR\.GZ)(\.(old|OLD))?$");

        public IEnumerable<IFile> Unarchive(IFile archive)
        {
            return this.Extract(archive);
        }

        public IEnumerable<IFile> Extract(IFile archive, params string[] extensions)
        {
            if (TargGzPattern.Match(archive.FileName).Success)
            {
                // ToList runs the iterator now, while its memory stream is open, so read errors
                // surface here.
                return this.ExtractTGZ(archive, extensions).ToList();
            }

            throw new ArgumentException($"Cannot extract content because the format of file {archive.FileName} is not supported");
        }

        private IEnumerable<IFile> ExtractTGZ(IFile archive, params string[] extensions)
        {
            using (MemoryStream fsIn = new MemoryStream(archive.Content))
            {
                GZipInputStream gzipInput = new GZipInputStream(fsIn);
                TarInputStream tarIn = new TarInputStream(gzipInput);
                TarEntry tarEntry;

                while ((tarEntry = tarIn.GetNextEntry()) != null)
                {
                    if (tarEntry.IsDirectory)
                    {
                        continue;
                    }

                    // A null or empty filter keeps every entry. Otherwise the entry's extension is
                    // compared lower-cased and without its dot, so "xml" matches "a/B.XML", but
                    // "XML" or ".xml" match nothing.
                    if (!(extensions == null || 
                        extensions.Length == 0 || 
                        extensions.Contains(Path.GetExtension(tarEntry.Name).TrimStart('.').ToLower())))
                    {
                        continue;
                    }

                    using (MemoryStream ms = new MemoryStream())
                    {
                        tarIn.CopyEntryContents(ms);
                        yield return new File(tarEntry.Name, ms.ToArray());
                    }
                }

                tarIn.Close();
            }
        }
    }
}
