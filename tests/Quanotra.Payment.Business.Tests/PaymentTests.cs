/*
 * Exercises the payment business layer through InterfaceProvider. The static constructor registers
 * each layer's implementations, and helpers build typed atomic payments from the model factories.
 * The tests run those payments through IPaymentValidator, IPaymentGenerator, the ISR and SEPA
 * payment factories and the number utilities. Validation tests compare the field names and
 * localized messages in reports. Generation tests read the produced XML back with LINQ to XML
 * under the Pain namespace. Every helper resolves its factories anew from InterfaceProvider, so it
 * depends on the registrations done once in the static constructor.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Quanotra.Payment.Base;
using Quanotra.Payment.Base.Config;
using Quanotra.Payment.Base.Extensions;
using Quanotra.Payment.Base.Implementation;
using Quanotra.Payment.Business.Implementation;
using Quanotra.Payment.Business.Payment;
using Quanotra.Payment.Business.Payment.Factories;
using Quanotra.Payment.Business.Payment.Generation;
using Quanotra.Payment.Business.Payment.Validation;
using Quanotra.Payment.Business.Utils;
using Quanotra.Payment.Model.Implementation;
using Quanotra.Payment.Model.Payment;
using Quanotra.Payment.Model.Payment.Factories;
using Quanotra.Payment.Storage.Implementation;
using Xunit;

namespace Quanotra.Payment.Business.Tests
{
    public class PaymentTests
    {
        /// <summary>
        /// Every element of the generated document is looked up under this namespace; an
        /// unqualified name would make Element return null.
        /// </summary>
        private static readonly XNamespace Pain = "http://www.six-interbank-clearing.com/de/pain.001.001.03.ch.02.xsd";

        /// <summary>
        /// Runs before the first use of the class, so every Provide call in the helpers and tests
        /// finds the base, storage, model and business registrations made here.
        /// </summary>
        static PaymentTests()
        {
            BaseInterfaceInitializer.Initialize();
            StorageInterfaceInitializer.Initialize();
            ModelInterfaceInitializer.Initialize();
            BusinessInterfaceInitializer.Initialize();
        }

        /// <summary>
        /// Only the language varies between tests, and it decides the language of the validator's
        /// messages; the data path is one shared folder under the system temp path.
        /// </summary>
        private static IUserConfig Config(string language)
        {
            return InterfaceProvider.Provide<IUserConfigFactory>().Create(
                language, "tests", dataPath: Path.Combine(Path.GetTempPath(), "qpay-business-tests"),
                softwarename: "Quanotra", softwareVersion: "1.0");
        }

        /// <summary>
        /// A payment as CreatePayments receives it, typed by IPaymentTypeFactory.
        /// </summary>
        private static IAtomicPayment Payment(PaymentTypes type, string id, IAddress creditorAddress, IAccount creditorAccount,
            IFinancialInstitution creditorBank, IRemittanceInformation remittance, decimal amount)
        {
            // Every payment from this helper has the same debtor, without an address, so only the
            // creditor side and the remittance differ between tests.
            var debtor = InterfaceProvider.Provide<IPartyFactory>().Create("Muster AG", null,
                InterfaceProvider.Provide<IAccountFactory>().CreateFromIban("CH9300762011623852957"),
                InterfaceProvider.Provide<IFinancialInstitutionFactory>().CreateFromBic("UBSWCHZH80A"));
            var creditor = InterfaceProvider.Provide<IPartyFactory>().Create("Beispiel GmbH", creditorAddress, creditorAccount, creditorBank);
            // The factory receives the type as the enum's name, and AddTypeInformation returns the
            // payment completed for that type; its result is what the tests validate and generate
            // from.
            var payment = InterfaceProvider.Provide<IAtomicPaymentFactory>().Create(id, type.ToString(), debtor, creditor, amount, "CHF",
                remittance, new DateTime(2026, 3, 2), null, null, null, null, null);
            return InterfaceProvider.Provide<IPaymentTypeFactory>().AddTypeInformation(type, payment);
        }

        /// <summary>
        /// ISR creditors are given a postal account instead of an IBAN, so no bank is passed; a
        /// null buildingNumber leaves the address without one, which the validator reports as a
        /// warning.
        /// </summary>
        private static IAtomicPayment IsrPayment(string id, string reference, string buildingNumber, decimal amount)
        {
            return Payment(PaymentTypes.IsrPayment, id,
                InterfaceProvider.Provide<IAddressFactory>().Create("Bahnhofstrasse", buildingNumber, "8001", "Zürich", "CH"),
                InterfaceProvider.Provide<IAccountFactory>().CreateFromNumber("01-162-8"), null,
                InterfaceProvider.Provide<IRemittanceInformationFactory>().CreateFromReferenceNumber(reference), amount);
        }

        [Fact]
        public void ValidatesAGoodDomesticPaymentWithoutRemarks()
        {
            var payment = Payment(PaymentTypes.DomesticPayment, "P1",
                InterfaceProvider.Provide<IAddressFactory>().Create("Bahnhofstrasse", "1", "8001", "Zürich", "CH"),
                InterfaceProvider.Provide<IAccountFactory>().CreateFromIban("CH5604835012345678009"),
                InterfaceProvider.Provide<IFinancialInstitutionFactory>().CreateFromBic("CRESCHZZ80A"),
                InterfaceProvider.Provide<IRemittanceInformationFactory>().CreateFromCommunication("Rechnung 42"), 100.50m);

            // The type passed here matches the one the payment was built with; projecting errors
            // and warnings to "field: message" makes a failing Assert.Empty show the offending
            // entries.
            var report = InterfaceProvider.Provide<IPaymentValidator>().Validate(Config("En"), PaymentTypes.DomesticPayment, payment);

            Assert.Equal("P1", report.PaymentIdentification);
            Assert.Empty(report.Errors.Select(e => e.FieldName + ": " + e.Message));
            Assert.Empty(report.Warnings.Select(e => e.FieldName + ": " + e.Message));
        }

        [Fact]
        public void ReportsErrorsAndWarningsInTheUsersLanguage()
        {
            // The amount 0 and a reference that differs from the valid one used later only in its
            // last digit (…9018 instead of …9017) give two errors, and the null building number
            // gives one warning.
            var payment = IsrPayment("P2", "210000000003139471430009018", null, 0m);

            var report = InterfaceProvider.Provide<IPaymentValidator>().Validate(Config("Fr"), PaymentTypes.IsrPayment, payment);

            // The field names are sorted, so the comparison does not depend on the order in which
            // the validator reports errors.
            Assert.Equal(
                new[] { "Payment.Amount", "Payment.RemittanceInformation.ReferenceNumber" },
                report.Errors.Select(e => e.FieldName).OrderBy(n => n));
            Assert.Contains(report.Errors, e => e.FieldName == "Payment.RemittanceInformation.ReferenceNumber" && e.Message == "Le numéro de référence BVR n'est pas valide");
            var warning = Assert.Single(report.Warnings);
            Assert.Equal("Payment.Creditor.Address.BuildingNumber", warning.FieldName);
            Assert.Equal("Ce champ devrait être indiqué", warning.Message);
        }

        [Fact]
        public void GeneratesPain001ForAnOrderOfTwoPayments()
        {
            // The id appears in both the file name and the message id, always formatted with "N"
            // as 32 hex digits without hyphens.
            var fileId = Guid.NewGuid();
            var payments = new[]
            {
                IsrPayment("P3", "210000000003139471430009017", "1", 10.25m),
                IsrPayment("P4", "000000000000000000012345676", "2", 4.75m)
            };
            // All-null options give an ordinary order; the second generation below passes true as
            // the first argument to get a salary order.
            var options = InterfaceProvider.Provide<IOrderGenerationOptionsFactory>().Create(null, null, null);

            var file = InterfaceProvider.Provide<IPaymentGenerator>().Generate(Config("En"), fileId, payments, options);

            Assert.Equal(fileId.ToString("N") + ".pain.001.xml", file.FileName);
            Assert.Equal(fileId.ToString("N"), InterfaceProvider.Provide<IPaymentFileFactory>().GetIdentificationFromFileName(file.FileName));
            var header = file.Content.Root.Element(Pain + "CstmrCdtTrfInitn").Element(Pain + "GrpHdr");
            Assert.Equal("MSG" + fileId.ToString("N"), (string)header.Element(Pain + "MsgId"));
            // NbOfTxs counts both payments, and CtrlSum is their sum with two decimals: 10.25 +
            // 4.75 = 15.00.
            Assert.Equal("2", (string)header.Element(Pain + "NbOfTxs"));
            Assert.Equal("15.00", (string)header.Element(Pain + "CtrlSum"));
            // Both ISR payments share the debtor, currency, date and type, and the generator puts
            // them in a single PmtInf; Assert.Single fails if they are split.
            var order = Assert.Single(file.Content.Descendants(Pain + "PmtInf"));
            Assert.Equal("TRF", (string)order.Element(Pain + "PmtMtd"));
            Assert.Equal("CH01", (string)order.Descendants(Pain + "LclInstrm").Single().Element(Pain + "Prtry"));
            Assert.Equal("SIA", (string)order.Element(Pain + "DbtrAcct").Descendants(Pain + "Prtry").Single());
            Assert.Equal(new[] { "P3", "P4" }, order.Descendants(Pain + "EndToEndId").Select(e => (string)e));
            // The last Id under the creditor account is the postal account in the dashed form it
            // was given in.
            Assert.Equal("01-162-8", (string)order.Descendants(Pain + "CdtrAcct").Descendants(Pain + "Id").Last());
            // Definition.Orders maps each order key to the ids of the payments it holds, and the
            // XML's PmtInfId is "PMT" plus that key, which links the file back to the payments.
            var definition = Assert.Single(file.Definition.Orders);
            Assert.Equal("PMT" + definition.Key, (string)order.Element(Pain + "PmtInfId"));
            Assert.Equal(new[] { "P3", "P4" }, definition.Value);

            // A salary order's category purpose comes last in the payment type information.
            var salary = InterfaceProvider.Provide<IPaymentGenerator>().Generate(Config("En"), Guid.NewGuid(), payments,
                InterfaceProvider.Provide<IOrderGenerationOptionsFactory>().Create(true, null, null));
            var typeInfo = salary.Content.Descendants(Pain + "PmtInf").Single().Element(Pain + "PmtTpInf");
            Assert.Equal("SALA", (string)typeInfo.Elements().Last().Element(Pain + "Cd"));
        }

        [Fact]
        public void BuildsIsrAndSepaPaymentsOfTheirType()
        {
            var debtor = InterfaceProvider.Provide<IPartyFactory>().Create("Muster AG", null,
                InterfaceProvider.Provide<IAccountFactory>().CreateFromIban("CH9300762011623852957"),
                InterfaceProvider.Provide<IFinancialInstitutionFactory>().CreateFromBic("UBSWCHZH80A"));
            var address = InterfaceProvider.Provide<IAddressFactory>().Create("Bahnhofstrasse", "1", "8001", "Zürich", "CH");
            // The creditor has a French address, IBAN and BIC, as the SEPA payment below needs a
            // euro-area account.
            var creditor = InterfaceProvider.Provide<IPartyFactory>().Create("Exemple SARL",
                InterfaceProvider.Provide<IAddressFactory>().Create("Rue de Rivoli", "10", "75001", "Paris", "FR"),
                InterfaceProvider.Provide<IAccountFactory>().CreateFromIban("FR1420041010050500013M02606"),
                InterfaceProvider.Provide<IFinancialInstitutionFactory>().CreateFromBic("PSSTFRPPPAR"));
            var validator = InterfaceProvider.Provide<IPaymentValidator>();
            var isr = InterfaceProvider.Provide<IIsrPaymentFactory>();

            // Unlike the Payment helper, the ISR factory takes the creditor's name, address and
            // postal account as separate values and builds the party itself.
            var good = isr.Create("P5", debtor, "Beispiel GmbH", address, "01-162-8", 10.25m, "CHF", new DateTime(2026, 3, 2),
                "210000000003139471430009017", null);
            // No currency is passed; the assertion below expects the factory itself to set EUR,
            // the SEPA service level and the SLEV charge bearer.
            var sepa = InterfaceProvider.Provide<ISepaPaymentFactory>().Create("P6", debtor, creditor, 20m,
                new DateTime(2026, 3, 2), "RF18539007547034", null);
            // Differs from good only in the reference's last digit, so the reference should be the
            // one field with an error.
            var bad = isr.Create("P7", debtor, "Beispiel GmbH", address, "01-162-8", 10.25m, "CHF", new DateTime(2026, 3, 2),
                "210000000003139471430009018", null);

            Assert.Equal("CH01", good.LocalInstrument);
            Assert.Equal(new[] { "SEPA", "EUR", "SLEV" }, new[] { sepa.ServiceLevel, sepa.Currency, sepa.ChargeBearer });
            foreach (var payment in new[] { good, sepa })
            {
                // ToEnum turns the payment's type string back into PaymentTypes, so each payment
                // is validated as the type its factory gave it.
                var report = validator.Validate(Config("En"), payment.Type.ToEnum<PaymentTypes>(), payment);
                Assert.Empty(report.Errors.Select(e => e.FieldName + ": " + e.Message));
            }
            Assert.Equal("Payment.RemittanceInformation.ReferenceNumber",
                Assert.Single(validator.Validate(Config("En"), PaymentTypes.IsrPayment, bad).Errors).FieldName);
        }

        /// <summary>
        /// Spaces inside an IBAN, reference or creditor reference are accepted, while the variants
        /// with a changed check digit or too few characters are rejected.
        /// </summary>
        [Theory]
        [InlineData("Iban", "CH93 0076 2011 6238 5295 7", true)]
        [InlineData("Iban", "CH9300762011623852958", false)]
        [InlineData("Iban", "CH93", false)]
        [InlineData("Bic", "UBSWCHZH80A", true)]
        [InlineData("Bic", "UBSWCH", false)]
        [InlineData("BankCode", "762", true)]
        [InlineData("BankCode", "76a", false)]
        [InlineData("PostalAccount", "01-162-8", true)]
        [InlineData("PostalAccount", "010001628", true)]
        [InlineData("PostalAccount", "01-162-9", false)]
        [InlineData("ReferenceNumber", "21 00000 00003 13947 14300 09017", true)]
        [InlineData("ReferenceNumber", "210000000003139471430009018", false)]
        [InlineData("CreditorReference", "RF18 5390 0754 7034", true)]
        [InlineData("CreditorReference", "RF19539007547034", false)]
        public void ChecksNumbers(string kind, string number, bool valid)
        {
            Assert.Equal(valid, Utils(kind).IsValid(number));
        }

        /// <summary>
        /// Generate normalizes its input: 01-162-8 becomes "01" + "000162" + "8", 1234567 is
        /// left-padded to 26 digits and followed by the check digit 6, a bare creditor reference
        /// gets the prefix "RF18", and the IBAN is uppercased with its spaces removed.
        /// </summary>
        [Theory]
        [InlineData("PostalAccount", "01-162-8", "010001628")]
        [InlineData("ReferenceNumber", "1234567", "000000000000000000012345676")]
        [InlineData("CreditorReference", "539007547034", "RF18539007547034")]
        [InlineData("Iban", "ch93 0076 2011 6238 5295 7", "CH9300762011623852957")]
        public void GeneratesNumbers(string kind, string number, string expected)
        {
            Assert.Equal(expected, Utils(kind).Generate(number));
        }

        /// <summary>
        /// The default branch serves "CreditorReference" and any other kind string alike.
        /// </summary>
        private static IFinanceUtils Utils(string kind)
        {
            var factory = InterfaceProvider.Provide<IFinanceUtilsFactory>();
            switch (kind)
            {
                case "Iban": return factory.CreateIbanUtils();
                case "Bic": return factory.CreateBicUtils();
                case "BankCode": return factory.CreateBankCodeUtils();
                case "PostalAccount": return factory.CreatePostalAccountUtils();
                case "ReferenceNumber": return factory.CreateReferenceNumberUtils();
                default: return factory.CreateCreditorReferenceUtils();
            }
        }
    }
}
