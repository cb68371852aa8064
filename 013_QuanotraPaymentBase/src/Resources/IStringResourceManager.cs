/*
 * Contract for fetching a named string from a project's resource file, given a user config.
 */
using Quanotra.Payment.Base.Config;

namespace Quanotra.Payment.Base.Resources
{
    public interface IStringResourceManager
    {
        string GetStringResource(IUserConfig config, string projectName, string resourceFileName, string resourceName);
    }
}
