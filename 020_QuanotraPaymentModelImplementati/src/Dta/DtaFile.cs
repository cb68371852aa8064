using System.Collections.Generic;
using Quanotra.Payment.Model.Payment;
using Quanotra.Payment.Model.Dta;

namespace Quanotra.Payment.Model.Implementation.Dta
{
    /// <summary>
    /// Represent a collection of payment information as a DTA file
    /// </summary>
    internal class DtaFile : IDtaFile
    {
        /// <summary>
        /// The constructor also serves as the JSON deserialization target: its parameter names must
        /// match the property names, since both properties are get-only.
        /// </summary>
        public DtaFile(string fileName, IEnumerable<IAtomicPayment> transactions)
        {
            this.FileName = fileName;
            this.Transactions = transactions;
        }

        /// <summary>
        /// Gets the name of the file providing the dta data implementing this interface
        /// </summary>
        public string FileName { get; }

        /// <summary>
        /// Holds the sequence as given; no copy is taken and null is not rejected.
        /// </summary>
        public IEnumerable<IAtomicPayment> Transactions { get; }
    }


}
