/*
 * Builds IOrderInfo from an order id and parts made by other factories, and inherits
 * IJsonSerializable for that type.
 */
using System;

using Quanotra.Payment.Base.Utils;

namespace Quanotra.Payment.Model.Payment.Factories
{
    public interface IOrderInfoFactory : IJsonSerializable<IOrderInfo>
    {
        /// <summary>
        /// Only orderId is a non-nullable value. Dates and generationOptions come from
        /// IOrderDatesFactory and IOrderGenerationOptionsFactory.
        /// </summary>
        IOrderInfo Create(
            Guid orderId,
            string debtorIban,
            string title,
            string text,
            IOrderDates dates,
            TransmissionStates? transmissionState,
            bool? isDta,
            IOrderGenerationOptions generationOptions
        );
    }
}
