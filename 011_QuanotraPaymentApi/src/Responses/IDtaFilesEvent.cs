/*
 * Event contract handing consumers a read-only sequence of IDtaFile items in one event.
 */
using System.Collections.Generic;
using Quanotra.Payment.Model.Dta;

namespace Quanotra.Payment.Api.Responses
{
    public interface IDtaFilesEvent : IEvent
    {
        System.Collections.Generic.IEnumerable<IDtaFile> DtaFiles
        {
            get;
        }
    }
}
