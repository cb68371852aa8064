/*
 * Builds status reports and converts them to and from JSON. Create replaces null message and field
 * lists with empty ones. CreateFromJson keeps whatever the JSON holds, so a report read from JSON
 * with no Messages key has null Messages. Both JSON directions use StringEnumConverter and the
 * invariant culture, so Type is written by name and read back from that name.
 */
using Quanotra.Payment.Base.Utils;
using Quanotra.Payment.Model.Implementation.Utils;
using Quanotra.Payment.Model.StatusReport;
using Quanotra.Payment.Model.StatusReport.Factories;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System;
using System.Collections.Generic;
using System.Globalization;

namespace Quanotra.Payment.Model.Implementation.StatusReport.Factories {
    internal class StatusReportFactory : IStatusReportFactory, IJsonSerializable<IStatusReport> {
        /// <summary>
        /// Messages is the only interface-typed member of StatusReport, so one converter that turns
        /// each message into a StatusReportMessage is enough.
        /// </summary>
        readonly JsonSerializerSettings DeserializationSettings = new JsonSerializerSettings {
            Converters = new JsonConverter[] {
                        new BusinessElementConverter<IStatusReportMessage, StatusReportMessage>(),
                            new StringEnumConverter()
                        },
            Culture = CultureInfo.InvariantCulture
        };
        readonly JsonSerializerSettings SerializationSettings = new JsonSerializerSettings {
            Converters = new JsonConverter[] {
                        new StringEnumConverter()
                        },
            Culture = CultureInfo.InvariantCulture
        };

        public IStatusReport Create(Guid orderId, string paymentIdentification, StatusReportTypes type, IEnumerable<IStatusReportMessage> messages = null, IEnumerable<string> fields = null) {
            return new StatusReport(orderId, paymentIdentification, type, messages ?? new List<IStatusReportMessage>(), fields ?? new List<string>());
        }

        public IStatusReport CreateFromJson(string statusReportJson) {
            return JsonConvert.DeserializeObject<StatusReport>(statusReportJson, this.DeserializationSettings);
        }

        public string ExportToJson(IStatusReport statusReport) {
            return JsonConvert.SerializeObject(statusReport, this.SerializationSettings);
        }
    }
}
