/*
 * Creates IFile values from a name and bytes, and converts them to and from JSON.
 */
namespace Quanotra.Payment.Base.Utils
{
    public interface IFileFactory : IJsonSerializable<IFile>
    {
        IFile Create(string fileName, byte[] content);
    }
}
