/*
 * Contract for a generated payment file exposing its identification, file name, definition and XML
 * content, plus a way to produce a raw file under the user's configuration.
 */
using Quanotra.Payment.Base.Config;
using Quanotra.Payment.Base.Utils;
using Quanotra.Payment.Model.Payment;

using System.Xml.Linq;

namespace Quanotra.Payment.Business.Payment.Generation
{
    public interface IPaymentFile
    {
        IFile GenerateRawFile(IUserConfig config);

        string Identification { get; }
        string FileName { get; }
        IPaymentFileDefinition Definition { get; }
        XDocument Content { get; }
    }
}
