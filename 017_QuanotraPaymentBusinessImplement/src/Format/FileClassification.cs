/*
 * Holds the outcome of sorting input files: recognized files wrapped as BusinessFile, the names of
 * files that could not be handled, and optional payment file definitions, each stored exactly as
 * passed in.
 */
using System.Collections.Generic;
using Quanotra.Payment.Business.Format;
using Quanotra.Payment.Model.Payment;
using Quanotra.Payment.Base.Utils;

namespace Quanotra.Payment.Business.Implementation.Format
{
  internal class FileClassification : IFileClassification
  {
    public IEnumerable<BusinessFile> SupportedFiles { get; }

    public IEnumerable<string> UnsupportedFiles { get; }

    public IEnumerable<IPaymentFileDefinition> Definitions { get; }

    /// <summary>
    /// Definitions stays null when omitted, so readers of it must allow for a null sequence.
    /// </summary>
    public FileClassification(IEnumerable<BusinessFile> supportedFiles, IEnumerable<string> unsupportedFiles, IEnumerable<IPaymentFileDefinition> definitions = null)
    {
      this.SupportedFiles = supportedFiles;
      this.UnsupportedFiles = unsupportedFiles;
      this.Definitions = definitions;
    }
  }
}
