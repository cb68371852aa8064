/*
 * Contract that reads a file classification and yields statement reports, under the user's
 * configuration.
 */
using System.Collections.Generic;

using Quanotra.Payment.Base.Config;

using Quanotra.Payment.Business.Format;

using Quanotra.Payment.Model.Statement;

namespace Quanotra.Payment.Business.Statement
{
    public interface IStatementParser
    {
        IEnumerable<IStatementReport> Parse(IUserConfig config, IFileClassification files);
    }
}
