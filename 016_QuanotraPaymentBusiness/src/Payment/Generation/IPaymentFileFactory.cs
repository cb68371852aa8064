/*
 * Contract for checking a payment file against the user's configuration and for recovering an
 * identification from a file name.
 */
using Quanotra.Payment.Base.Config;
using Quanotra.Payment.Model.Payment;
using Quanotra.Payment.Base.Utils;

namespace Quanotra.Payment.Business.Payment.Generation
{
    public interface IPaymentFileFactory
    {
        void ValidatePaymentFile(IUserConfig config, IPaymentFile file);
        string GetIdentificationFromFileName(string fileName);
    }
}
