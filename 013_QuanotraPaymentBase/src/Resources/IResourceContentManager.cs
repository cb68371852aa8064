/*
 * Contract for reading resources by path, either as raw bytes or as text decoded from UTF-8 (the
 * default) or Windows-1252.
 */
namespace Quanotra.Payment.Base.Resources
{
    public interface IResourceContentManager
    {
        string GetTextResourceContent(string filePath, ResourceEncodings encoding = ResourceEncodings.Utf8);

        byte[] GetRawResourceContent(string filePath);
    }

    public enum ResourceEncodings
    {
        Utf8,
        Win1252,
    }
}
