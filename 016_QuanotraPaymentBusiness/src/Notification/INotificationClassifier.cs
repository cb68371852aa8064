/*
 * Contract for sorting input files into a classification, given the user's configuration and the
 * payment file definitions supplied alongside.
 */
using System.Collections.Generic;

using Quanotra.Payment.Base.Config;
using Quanotra.Payment.Base.Utils;

using Quanotra.Payment.Business.Format;

using Quanotra.Payment.Model.Payment;

namespace Quanotra.Payment.Business.Notification
{
    public interface INotificationClassifier
    {
        IFileClassification Classify
            (
                IUserConfig config,
                IEnumerable<IFile> files,
                IEnumerable<IPaymentFileDefinition> definitions
            );
    }
}
