/*
 * Chooses an IUnarchiver for a given file or format, and tests whether a file is an archive.
 */
namespace Quanotra.Payment.Base.Utils.Unarchive
{
    public interface IUnarchiverFactory
    {
        IUnarchiver Create(IFile archive);

        IUnarchiver Create(ArchiveFormats format);

        bool IsArchive(IFile file);
    }
}
