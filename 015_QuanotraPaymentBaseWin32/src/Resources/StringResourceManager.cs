using System;
using System.Reflection;
using System.Resources;
using Quanotra.Payment.Base.Config;
using Quanotra.Payment.Base.Core;
using Quanotra.Payment.Base.Exceptions;
using Quanotra.Payment.Base.Extensions;
using Quanotra.Payment.Base.Resources;

namespace Quanotra.Payment.Base.Win32.Resources
{
    /// <summary>
    /// Quanotra implementation of the <see cref="IStringResourceManager"/> interface.
    /// </summary>
    internal sealed class StringResourceManager : IStringResourceManager
    {
        /// <summary>
        /// Gets a string resource from a resource file (in the language specified in the configuration).
        /// </summary>
        public string GetStringResource(IUserConfig config, string projectName, string resourceFileName, string resourceName)
        {
            // The base name ends in the language code, so each language is its own resource set,
            // for example "Quanotra.Payment.Core.Resources.Texts_fr".
            var resourceFile = $"Quanotra.Payment.{projectName}.Resources.{resourceFileName}_{config.Language}";

            try
            {
                // The calling assembly must embed the resources; lookup uses the current UI
                // culture on top of the language-specific base name.
                var resourceManager = new ResourceManager(resourceFile, Assembly.GetCallingAssembly());
                var value = resourceManager.GetString(resourceName);

                // A missing key returns null rather than throwing, so it is turned into NotFound
                // here.
                if (value == null)
                {
                    throw new ResourceException($"The resource \"{resourceName}\" has not been found", ResourceException.NotFound, null);
                }

                return value;
            }
            catch (ResourceException)
            {
                // Rethrows the NotFound error above so the general handler below does not rewrap
                // it as UnknownError.
                throw;
            }
            catch (MissingManifestResourceException exception)
            {
                throw new ResourceException($"The resource file located at \"{resourceFile}\" has not been found", ResourceException.NotFound, exception);
            }
            catch (Exception exception)
            {
                throw new ResourceException("An unknown resource error has occurred", ResourceException.UnknownError, exception);
            }
        }
    }
}
