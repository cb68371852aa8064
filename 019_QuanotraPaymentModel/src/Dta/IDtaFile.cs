/*
 * Describes a DTA payment file as a file name plus a sequence of atomic payments, and a factory
 * that builds such files and implements IJsonSerializable for them.
 */
using System.Collections.Generic;
using Quanotra.Payment.Base.Utils;
using Quanotra.Payment.Model.Payment;

namespace Quanotra.Payment.Model.Dta
{
    public interface IDtaFile
    {
        string FileName
        {
            get;
        }

        IEnumerable<IAtomicPayment> Transactions
        {
            get;
        }
    }

    public interface IDtaFileFactory : IJsonSerializable<IDtaFile>
    {
        IDtaFile Create(string fileName, IEnumerable<IAtomicPayment> transactions);
    }
}
