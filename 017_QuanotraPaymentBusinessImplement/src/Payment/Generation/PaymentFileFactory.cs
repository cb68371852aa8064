/*
 * Recovers an identification from a file name by delegating to PaymentFile. It also checks a
 * generated file's XML against the pain.001 schema loaded from resources. Validation runs only
 * when the platform reports it is running on .NET; otherwise the method returns without any check.
 */
using Quanotra.Payment.Base.Config;
using Quanotra.Payment.Base.Utils;
using Quanotra.Payment.Business.Exceptions;
using Quanotra.Payment.Business.Payment.Generation;
using Quanotra.Payment.Model.Payment;
using Quanotra.Payment.Storage.Log;
using System;
using Quanotra.Payment.Base;
using Quanotra.Payment.Base.Extensions;
using Quanotra.Payment.Base.Core;
using Quanotra.Payment.Business.Implementation.Resources;

namespace Quanotra.Payment.Business.Implementation.Payment.Generation
{
    internal class PaymentFileFactory : IPaymentFileFactory
    {
        /// <summary>
        /// Same namespace that XmlExtensions puts on every generated element, so the schema applies
        /// to those elements.
        /// </summary>
        private static readonly string TargetNamespace = "http://www.six-interbank-clearing.com/de/pain.001.001.03.ch.02.xsd";

        public string GetIdentificationFromFileName(string fileName)
        {
            return PaymentFile.ExtractIdentificationFromFileName(fileName);
        }

        public void ValidatePaymentFile(IUserConfig config, IPaymentFile file)
        {
            if (InterfaceProvider.Provide<IPlatform>().IsRunningOnDotNet())
            {
                try
                {
                    InterfaceProvider.Provide<ILogger>().WriteLine(config, "Business::Generation - Starting Xml schema validation");

                    var xsd = ResourcesProvider.GetPain001XmlSchema();
                    InterfaceProvider.Provide<IXmlUtils>().Validate(file.Content, xsd, TargetNamespace);
                    InterfaceProvider.Provide<ILogger>().WriteLine(config, "Business::Generation - Xml file validated");
                }
                catch (Exception ex)
                {
                    // Catches every exception in the block, including failures while logging or
                    // loading the schema. Each is rethrown as XmlValidationException with
                    // InvalidPaymentXmlFile, with the original kept as the inner exception.
                    throw new XmlValidationException($"Generated xml file not valid. Please check every field, remove the incorrect payments and try again", XmlValidationException.Errors.InvalidPaymentXmlFile, ex);
                }
            }
        }
    }
}
