/*
 * Defines a read-only contract exposing an element's identification and its string content.
 */
namespace Quanotra.Payment.Storage.Store
{
    public interface IElement
    {
        string Identification { get; }
        string Content { get; }
    }
}
