/*
 * Archive formats, and the contract for expanding an archive IFile into files, where Extract also
 * takes a list of extensions.
 */
using System.Collections.Generic;

namespace Quanotra.Payment.Base.Utils.Unarchive
{
    public enum ArchiveFormats
    {
      Zip,
      TarGz
    }

    public interface IUnarchiver
    {
        IEnumerable<IFile> Unarchive(IFile archive);

        IEnumerable<IFile> Extract(IFile archive, params string[] extensions);
    };
}
