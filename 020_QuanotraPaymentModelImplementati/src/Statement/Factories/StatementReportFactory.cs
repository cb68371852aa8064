/*
 * Builds statement reports and converts them to and from JSON. Reading needs a converter for each
 * interface-typed member, because Newtonsoft cannot construct an interface; each converter maps a
 * JSON object onto the matching internal class. Writing needs none of these, because the
 * serializer writes the public properties of each runtime object. Both directions set
 * StringEnumConverter, so enums are written as names, and the invariant culture.
 */
using Quanotra.Payment.Base.Utils;
using Quanotra.Payment.Model.Implementation.Payment;
using Quanotra.Payment.Model.Implementation.Utils;
using Quanotra.Payment.Model.Payment;
using Quanotra.Payment.Model.Statement;
using Quanotra.Payment.Model.Statement.Factories;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System;
using System.Collections.Generic;
using System.Globalization;

namespace Quanotra.Payment.Model.Implementation.Statement.Factories {
    internal class StatementReportFactory : IStatementReportFactory, IJsonSerializable<IStatementReport> {
        /// <summary>
        /// These converters cover each interface in the model: the report's owner, balance and
        /// statements; each statement's counterparty, amount and remittance; and each party's
        /// address, account and institution. For example, a JSON "Owner" object goes through the
        /// IParty converter and becomes a Party, and its nested address then passes through the
        /// IAddress converter.
        /// </summary>
        readonly JsonSerializerSettings DeserializationSettings = new JsonSerializerSettings {
            Converters = new JsonConverter[] {
                        new StringEnumConverter(),
                        new BusinessElementConverter<IBalance, Balance>(),
                        new BusinessElementConverter<IStatement, Statement>(),
                        new BusinessElementConverter<IParty, Party>(),
                        new BusinessElementConverter<IRemittanceInformation, RemittanceInformation>(),
                        new BusinessElementConverter<IAmountInfo, AmountInfo>(),
                        new BusinessElementConverter<IAddress, Address>(),
                        new BusinessElementConverter<IAccount, Payment.Account>(),
                        new BusinessElementConverter<IFinancialInstitution, FinancialInstitution>()
                        },
            Culture = CultureInfo.InvariantCulture
        };
        readonly JsonSerializerSettings SerializationSettings = new JsonSerializerSettings {
            Converters = new JsonConverter[] {
                        new StringEnumConverter()
                        },
            Culture = CultureInfo.InvariantCulture
        };

        public IStatementReport Create(string identification, int sequenceNo, IParty owner, DateTime? fromDate, DateTime? toDate, IBalance balance, IEnumerable<IStatement> statements) {
            return new StatementReport(identification, sequenceNo, owner, fromDate, toDate, balance, statements);
        }

        public IStatementReport CreateFromJson(string statementReportJson) {
            // A JSON null for any nested member gives null, not an empty object.
            return JsonConvert.DeserializeObject<StatementReport>(statementReportJson, this.DeserializationSettings);
        }

        public string ExportToJson(IStatementReport statementReport) {
            return JsonConvert.SerializeObject(statementReport, this.SerializationSettings);
        }
    }
}
