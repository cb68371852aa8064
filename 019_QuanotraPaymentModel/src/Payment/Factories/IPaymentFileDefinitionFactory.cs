/*
 * Builds IPaymentFileDefinition and inherits IJsonSerializable for that type.
 */
using System.Collections.Generic;

using Quanotra.Payment.Base.Utils;

namespace Quanotra.Payment.Model.Payment.Factories
{
    public interface IPaymentFileDefinitionFactory : IJsonSerializable<IPaymentFileDefinition>
    {
        /// <summary>
        /// Because orders is a Dictionary, the same order key cannot appear twice.
        /// </summary>
        IPaymentFileDefinition Create(string identification, Dictionary<string, IEnumerable<string>> orders);
    }
}
