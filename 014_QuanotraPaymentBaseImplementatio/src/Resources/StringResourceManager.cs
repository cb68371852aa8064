/*
 * Looks up a localized string in the embedded resources of the calling assembly, choosing the
 * resource set by project, file name and configured language. Every failure is turned into a
 * ResourceException.
 */
using System;
using System.Globalization;
using System.Reflection;
using System.Resources;
using Quanotra.Payment.Base.Config;
using Quanotra.Payment.Base.Exceptions;
using Quanotra.Payment.Base.Resources;

namespace Quanotra.Payment.Base.Implementation.Resources
{
	internal sealed class StringResourceManager : IStringResourceManager
    {
        public string GetStringResource(IUserConfig config, string projectName, string resourceFileName,
            string resourceName)
	    {
	        // Builds the base name from the project, the file and the configured language, e.g.
	        // project "X", file "Msg", language "en" gives "Quanotra.Payment.X.Resources.Msg_en".
	        string langFileName = string.Format(CultureInfo.InvariantCulture,
	            "Quanotra.Payment.{0}.Resources.{1}_{2}", projectName, resourceFileName,
	            config.Language);

	        try
		    {
                // The resource set is searched in the assembly that called GetStringResource, so
                // the resources must live in the caller's assembly.
                var rm = new ResourceManager(langFileName, Assembly.GetCallingAssembly());

			    var result = rm.GetString(resourceName);
                
			    // ResourceManager returns null for a missing key, so that case becomes
			    // NotFound.
			    if (result == null)
			    {
			        throw new ResourceException(String.Format(CultureInfo.InvariantCulture, "The resource \"{0}\" has not been found", resourceName), ResourceException.Errors.NotFound, null);
			    }
			    return result;
		    }
		    catch (MissingManifestResourceException e)
		    {
			    // A base name with no matching embedded resource file arrives here and is reported
			    // as NotFound, with the base name in the message.
			    throw new ResourceException(string.Format(CultureInfo.InvariantCulture,"The resource file located at \"{0}\" has not been found", langFileName), ResourceException.Errors.NotFound, e);
		    }
		    catch (ResourceException)
		    {
			    // Rethrowing keeps the NotFound raised above from being rewrapped as UnknownError
			    // by the general catch below.
			    throw;
		    }
		    catch (Exception e)
		    {
			    throw new ResourceException("An unknown resource error has occurred", ResourceException.Errors.UnknownError, e);
		    }
	    }
	}
}
