/*
 * Reports the product name and version of the assembly holding this class, both read through
 * reflection.
 */
namespace Quanotra.Payment.Api.Implementation
{
    using System;
    using System.Reflection;

    internal class ApiInfo : IApiInfo
    {
        public string GetApiName()
        {
            // Null when the assembly has no product attribute.
            return typeof(ApiInfo).GetTypeInfo().Assembly.GetCustomAttribute<AssemblyProductAttribute>()?.Product;
        }


        public string GetApiVersion(int digits = 3)
        {
            if (digits < 1 || digits > 3)
            {
                throw new ArgumentException("Invalid number of version digits: should be between 1 and 3");
            }

            return typeof(ApiInfo).GetTypeInfo().Assembly.GetName().Version.ToString(digits);
        }
    }
}
