/*
 * Contract for creating an IUserConfig from a required language and issuer, with every other value
 * defaulting to null, and for converting configs to and from JSON.
 */
using Quanotra.Payment.Base.Utils;
using System.Collections.Generic;

namespace Quanotra.Payment.Base.Config
{
    public interface IUserConfigFactory : IJsonSerializable<IUserConfig>
    {
        IUserConfig Create(string language, string issuer, string url = null, string dataPath = null, string password = null, string softwarename = null, string softwareVersion = null, Dictionary<string, string> hackPayload = null);
    }
}
