using System.Collections.Generic;
using Quanotra.Payment.Model.Payment;
using Quanotra.Payment.Model.Implementation.Payment;
using Quanotra.Payment.Base.Utils;
using Quanotra.Payment.Model.Implementation.Utils;
using Quanotra.Payment.Model.Dta;

using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System.Globalization;

namespace Quanotra.Payment.Model.Implementation.Dta
{
    /// <summary>
    /// Factory to write and read dta data format
    /// </summary>
    internal class DtaFileFactory : IDtaFileFactory, IJsonSerializable<IDtaFile>
    {
        /// <summary>
        /// Settings for serializing to Json
        /// </summary>
        private readonly JsonSerializerSettings SerializationSettings;

        /// <summary>
        /// Settings for deserializing from Json
        /// </summary>
        private readonly JsonSerializerSettings DeserializationSettings;

        /// <summary>
        /// Serialization and deserialization use separate settings because reading needs
        /// interface-to-class converters that writing does not.
        /// </summary>
        public DtaFileFactory()
        {
            // Settings for the serializer
            this.SerializationSettings = new JsonSerializerSettings
            {
                NullValueHandling = NullValueHandling.Ignore,
                Converters =
                {
                    // save enums as human readable text instead of numbers
                    new StringEnumConverter()
                },
                Culture = CultureInfo.InvariantCulture
            };

            // Settings for the deserializer
            // some interfaces need to map to a concrete implementation and this need to be know at runtime
            this.DeserializationSettings = new JsonSerializerSettings()
            {
                Converters =
                {
                    // read enums from human readable text instead of numbers
                    new StringEnumConverter(),
                    new BusinessElementConverter<IAtomicPayment,AtomicPayment>(),
                    new BusinessElementConverter<IAccount,Payment.Account>(),
                    new BusinessElementConverter<IFinancialInstitution,FinancialInstitution>(),
                    new BusinessElementConverter<IRemittanceInformation,RemittanceInformation>(),
                    new BusinessElementConverter<IParty,Party>(),
                    new BusinessElementConverter<IAddress,Address>()
                },
                Culture = CultureInfo.InvariantCulture
            };
        }

        #region IDtaFileFactory
        /// <summary>
        /// The transactions are stored as passed, so a lazy sequence is enumerated again each time
        /// it is read or exported.
        /// </summary>
        public IDtaFile Create(string fileName, IEnumerable<IAtomicPayment> transactions)
        {
            return new DtaFile(fileName, transactions);
        }
        #endregion

        #region IJsonSerializable
        /// <summary>
        /// Generate an Object from a string using json deserialization
        /// </summary>
        public IDtaFile CreateFromJson(string dtaJson)
        {
            // DtaFile has only get-only properties, so Json.NET fills it through the constructor,
            // matching parameters to JSON keys by name; nested interface members resolve through
            // the registered converters.
            return JsonConvert.DeserializeObject<DtaFile>(dtaJson, this.DeserializationSettings);
        }

        /// <summary>
        /// Generate a string using json serialization
        /// </summary>
        public string ExportToJson(IDtaFile dta)
        {
            // Null members are left out of the output, and enums are written as names using the
            // invariant culture, so CreateFromJson can read the text back.
            return JsonConvert.SerializeObject(dta, this.SerializationSettings);
        }
        #endregion
    }
}
