/*
 * Offers four ways to build an IFinancialInstitution, depending on which data are known.
 */
namespace Quanotra.Payment.Model.Payment.Factories
{
    public interface IFinancialInstitutionFactory
    {
        IFinancialInstitution CreateFromBic(string bic);

        IFinancialInstitution CreateFromBankCode(string bankCodeType, string bankCode);

        IFinancialInstitution CreateFromGeneralities(string name, IAddress address);

        /// <summary>
        /// This is the only creator that combines name and address with a bank code. A Bic or
        /// postal account can be added afterwards through WithBic or WithPostalCode on the result.
        /// </summary>
        IFinancialInstitution CreateFromAll(string name, IAddress address, string bankCodeType, string bankCode);
    }
}
