/*
 * Extracts the files of a zip archive held in memory. Directories are skipped, and when extensions
 * are given, so is every file whose lowercased extension without a dot is not in the list.
 */
using System.IO;
using System.Linq;
using Quanotra.Payment.Base.Utils;
using ICSharpCode.SharpZipLib.Zip;

namespace Quanotra.Payment.Base.Implementation.Utils.Unarchive
{
    internal class ZipUnarchiver : Unarchiver
    {
        public override System.Collections.Generic.IEnumerable<IFile> Extract(IFile archive,
            params string[] extensions)
        {
            // ToList reads every entry immediately, while the memory stream is still open.
            return ExtractZip(archive, extensions).ToList();
        }

        private System.Collections.Generic.IEnumerable<IFile> ExtractZip(IFile archive,
            params string[] extensions)
        {
            using (var fsIn = new MemoryStream(archive.Content))
            {
                var zipIn = new ZipInputStream(fsIn);
                ZipEntry zipEntry;
                while ((zipEntry = zipIn.GetNextEntry()) != null)
                {
                    if (zipEntry.IsDirectory)
                    {
                        continue;
                    }

                    if (extensions != null && extensions.Length > 0 &&
                        !extensions.Contains(Path.GetExtension(zipEntry.Name).TrimStart('.').ToLower()))
                    {
                        continue;
                    }

                    var mFile = new MemoryStream();
                    // ZipInputStream reads only the current entry's data, so CopyTo copies just
                    // this file before GetNextEntry moves on.
                    zipIn.CopyTo(mFile);
                    // Names keep their folder path inside the archive.
                    yield return new File(zipEntry.Name, mFile.ToArray());
                }

                zipIn.Close();
            }
        }
    }
}
