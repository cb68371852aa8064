/*
 * Builds IStatusReport and inherits IJsonSerializable for that type.
 */
using Quanotra.Payment.Base.Utils;

using System;
using System.Collections.Generic;

namespace Quanotra.Payment.Model.StatusReport.Factories
{
    public interface IStatusReportFactory : IJsonSerializable<IStatusReport>
    {
        /// <summary>
        /// messages and fields default to null, so a report can be created from only orderId,
        /// paymentIdentification and type.
        /// </summary>
        IStatusReport Create(Guid orderId, string paymentIdentification, StatusReportTypes type, IEnumerable<IStatusReportMessage> messages = null, IEnumerable<string> fields = null);
    }
}
