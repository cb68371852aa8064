/*
 * Contract for reading status reports from a file classification, and for merging a set of status
 * reports into a resulting set, both under the user's configuration.
 */
using System.Collections.Generic;

using Quanotra.Payment.Base.Config;

using Quanotra.Payment.Business.Format;

using Quanotra.Payment.Model.StatusReport;

namespace Quanotra.Payment.Business.StatusReport
{
    public interface IStatusReportParser
    {
        IEnumerable<IStatusReport> Merge
            (IUserConfig config, IEnumerable<IStatusReport> statusReports);

        IEnumerable<IStatusReport> Parse(IUserConfig config, IFileClassification files);
    }
}
