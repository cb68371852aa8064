/*
 * In-memory file: a name together with its full byte content.
 */
namespace Quanotra.Payment.Base.Utils
{
    public interface IFile
    {
        string FileName { get; }

        byte[] Content { get; }
    }
}
