/*
 * Contract for sorting input files into a classification, using the user's configuration and the
 * supplied payment file definitions.
 */
using System.Collections.Generic;

using Quanotra.Payment.Base.Config;
using Quanotra.Payment.Base.Utils;

using Quanotra.Payment.Business.Format;

using Quanotra.Payment.Model.Payment;

namespace Quanotra.Payment.Business.StatusReport
{
    public interface IStatusReportClassifier
    {
        IFileClassification Classify
            (
                IUserConfig config,
                IEnumerable<IFile> files,
                IEnumerable<IPaymentFileDefinition> definitions
            );
    }
}
