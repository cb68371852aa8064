/*
 * Event response type carrying a single file through IFile.
 */
using Quanotra.Payment.Base.Utils;

namespace Quanotra.Payment.Api.Responses
{
	public interface IFileContentEvent : IEvent
	{
		IFile File { get; }
	}
}
