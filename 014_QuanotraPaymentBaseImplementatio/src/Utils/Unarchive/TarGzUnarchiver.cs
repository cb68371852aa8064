/*
 * Extracts the files of a gzip-compressed tar archive held in memory. Directories are skipped, and
 * when extensions are given, so is every file whose extension is not in the list.
 */
using System.IO;
using System.Linq;
using Quanotra.Payment.Base.Utils;
using ICSharpCode.SharpZipLib.GZip;
using ICSharpCode.SharpZipLib.Tar;

namespace Quanotra.Payment.Base.Implementation.Utils.Unarchive
{
    internal class TarGzUnarchiver : Unarchiver
    {
        public override System.Collections.Generic.IEnumerable<IFile> Extract(IFile archive,
            params string[] extensions)
        {
            // ToList runs the iterator to the end at once, so all entries are read while the
            // streams are open and any error surfaces here.
            return ExtractTGZ(archive, extensions).ToList();
        }

        private System.Collections.Generic.IEnumerable<IFile> ExtractTGZ(IFile archive,
            params string[] extensions)
        {
            using (var fsIn = new MemoryStream(archive.Content))
            {
                var gzipIn = new GZipInputStream(fsIn);
                var tarIn = new TarInputStream(gzipIn);
                TarEntry tarEntry;

                while ((tarEntry = tarIn.GetNextEntry()) != null)
                {
                    if (tarEntry.IsDirectory)
                    {
                        continue;
                    }

                    // Filters are compared with the lowercased extension without its dot, so "xml"
                    // matches "data/A.XML" while "XML" or ".xml" match nothing. A null or empty
                    // list keeps all files.
                    if (extensions != null && extensions.Length > 0 &&
                        !extensions.Contains(Path.GetExtension(tarEntry.Name).TrimStart('.').ToLower()))
                    {
                        continue;
                    }

                    var mFile = new MemoryStream();
                    tarIn.CopyEntryContents(mFile);
                    // The entry name keeps its path inside the archive.
                    yield return new File(tarEntry.Name, mFile.ToArray());
                }

                tarIn.Close();
            }
        }
    }
}
