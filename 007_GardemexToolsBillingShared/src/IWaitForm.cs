/*
 * A single read-write Message string that implementers expose to callers.
 */
namespace Gardemex.Tools.Billing.Shared
{
    public interface IWaitForm
    {
        string Message { get; set; }
    }
}
