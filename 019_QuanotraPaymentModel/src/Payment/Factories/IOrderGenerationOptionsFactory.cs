/*
 * Builds IOrderGenerationOptions and inherits IJsonSerializable for that type.
 */
using Quanotra.Payment.Base.Utils;

namespace Quanotra.Payment.Model.Payment.Factories
{
    public interface IOrderGenerationOptionsFactory : IJsonSerializable<IOrderGenerationOptions>
    {
        /// <summary>
        /// All three options are nullable, so callers pass null for any option left unset.
        /// </summary>
        IOrderGenerationOptions Create(
            bool? isSalary,
            bool? batchBooking,
            AdviceModes? adviceMode
        );
    }
}
