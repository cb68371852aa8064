/*
 * Builds IOrderDates and inherits IJsonSerializable for that type.
 */
using System;

using Quanotra.Payment.Base.Utils;

namespace Quanotra.Payment.Model.Payment.Factories
{
    public interface IOrderDatesFactory : IJsonSerializable<IOrderDates>
    {
        /// <summary>
        /// Every date is nullable, so a date not yet reached, such as archiving, is passed as null.
        /// </summary>
        IOrderDates Create(DateTime? creationDate, DateTime? transmissionDate, DateTime? lastModificationDate, DateTime? archivingDate);
    }
}
