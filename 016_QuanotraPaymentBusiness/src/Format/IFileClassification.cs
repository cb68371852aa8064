/*
 * Result of sorting input files, exposing the files that were left unsupported, as strings.
 */
using System.Collections.Generic;

namespace Quanotra.Payment.Business.Format
{
    public interface IFileClassification
    {
        IEnumerable<string> UnsupportedFiles { get; }
    }
}
