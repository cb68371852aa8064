/*
 * Immutable event that holds a sequence of IDtaFile items and passes the DtaFiles event type to
 * the Event base constructor.
 */
using System.Collections.Generic;
using Quanotra.Payment.Api.Responses;
using Quanotra.Payment.Model.Dta;

namespace Quanotra.Payment.Api.Implementation.Responses
{
    sealed class DtaFilesEvent : Event, IDtaFilesEvent
    {
        public DtaFilesEvent(IEnumerable<IDtaFile> dtaFiles)
		    : base(EventTypes.DtaFiles)
	    {
		    // Only the reference is kept, so a lazy sequence runs again on each enumeration.
		    this.DtaFiles = dtaFiles;
	    }

        public IEnumerable<IDtaFile> DtaFiles { get; }
    }
}
