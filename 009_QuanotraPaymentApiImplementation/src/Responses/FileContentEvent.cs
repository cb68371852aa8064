/*
 * Event of type FileContent that carries a single file object, stored as given.
 */
using Quanotra.Payment.Api.Responses;
using Quanotra.Payment.Base.Utils;

namespace Quanotra.Payment.Api.Implementation.Responses
{
    internal sealed class FileContentEvent : Event
    {
        public FileContentEvent(IFile file) : base(EventTypes.FileContent)
        {
            this.File = file;
        }

        public IFile File { get; }
    }
}
