using Quanotra.Payment.Base.Config;
using Quanotra.Payment.Business.Implementation.Resources.Pain002.V3;
using Quanotra.Payment.Business.Implementation.Utils;
using Quanotra.Payment.Model.Payment;
using Quanotra.Payment.Model.StatusReport;
using System.Collections.Generic;
using System.Linq;

namespace Quanotra.Payment.Business.Implementation.StatusReport
{
    /// <summary>
    /// Reads one pain.002 document: the reports of the group status, then those of each order and
    /// its transactions. Transactions that give no report are left out.
    /// </summary>
    internal class Pain002Parser
    {
        public IEnumerable<IStatusReport> Parse(IUserConfig config, Document document, IPaymentFileDefinition paymentFileDef)
        {
            var report = document.CstmrPmtStsRpt;
            var fileId = document.ExtractDocumentIdentification();

            return report.OrgnlGrpInfAndSts.Parse(config, paymentFileDef)
                .Concat(report.OrgnlPmtInfAndSts.Parse(config, fileId, paymentFileDef))
                .Where(statusReport => statusReport != null)
                .ToList();
        }
    }
}
