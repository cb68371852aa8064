using System.IO;
using System.Reflection;
using Quanotra.Payment.Base;
using Quanotra.Payment.Base.Config;
using Quanotra.Payment.Base.Resources;

namespace Quanotra.Payment.Business.Implementation.Resources
{
    /// <summary>
    /// Gives the texts and files embedded in this assembly.
    /// </summary>
    internal static class ResourcesProvider
    {
        /// <summary>
        /// The validation message of the user's language, read from the embedded
        /// ValidationMessages_{language} resource of this assembly.
        /// </summary>
        public static string GetValidationMsg(IUserConfig config, string key)
        {
            return InterfaceProvider.Provide<IStringResourceManager>()
                                    .GetStringResource(config, "Business.Implementation", "ValidationMessages", key);
        }

        /// <summary>
        /// The pain.001.001.03.ch.02 schema, embedded from Resources when it is put there; without
        /// it the stream is missing and the check fails.
        /// </summary>
        public static string GetPain001XmlSchema()
        {
            using (var stream = Assembly.GetExecutingAssembly().GetManifestResourceStream(
                "Quanotra.Payment.Business.Implementation.Resources.pain.001.001.03.ch.02.xsd"))
            using (var reader = new StreamReader(stream))
            {
                return reader.ReadToEnd();
            }
        }
    }
}
