/*
 * Contract that reads one input file and yields the atomic payments it holds, read under the
 * user's configuration.
 */
using System.Collections.Generic;

using Quanotra.Payment.Base.Config;
using Quanotra.Payment.Base.Utils;

using Quanotra.Payment.Model.Payment;

namespace Quanotra.Payment.Business.Dta
{
    public interface IDtaParser
    {
        IEnumerable<IAtomicPayment> Parse(IUserConfig config, IFile dtaFile);
    }
}
