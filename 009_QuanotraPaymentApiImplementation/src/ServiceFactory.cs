/*
 * Creates services and reports the API's product name and version, read from this assembly's
 * metadata.
 */
using System;
using System.Reflection;
using Quanotra.Payment.Base;

namespace Quanotra.Payment.Api.Implementation
{
    internal class ServiceFactory : IServiceFactory
    {
        public IService Create()
        {
            return new Service();
        }

        public string GetApiName()
        {
            AssemblyProductAttribute productAttribute = (AssemblyProductAttribute) typeof(ServiceFactory).GetTypeInfo().Assembly.GetCustomAttribute(typeof(AssemblyProductAttribute));

            // Returns null when the assembly has no product attribute.
            return productAttribute?.Product;
        }

        public string GetApiVersion(Int32 digits = 3)
        {
            if (digits < 1 || digits > 3)
            {
                throw new ArgumentException("Invalid number of version digits: should be between 1 and 3");
            }
            
            return typeof(ServiceFactory).GetTypeInfo().Assembly.GetName().Version.ToString(digits);
        }
    }
}
