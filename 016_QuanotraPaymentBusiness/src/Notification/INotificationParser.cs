/*
 * Contract that reads a file classification and yields notification reports, under the user's
 * configuration.
 */
using System.Collections.Generic;

using Quanotra.Payment.Base.Config;

using Quanotra.Payment.Business.Format;

using Quanotra.Payment.Model.Notification;

namespace Quanotra.Payment.Business.Notification
{
    public interface INotificationParser
    {
        IEnumerable<INotificationReport> Parse(IUserConfig config, IFileClassification files);
    }
}
