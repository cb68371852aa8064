/*
 * Read-only contract for a user's settings. It exposes string values plus a string-to-string
 * dictionary, and IUserConfigFactory builds instances of it.
 */
using System.Collections.Generic;

namespace Quanotra.Payment.Base.Config
{
    public interface IUserConfig
    {
        string Language { get; }

        string Issuer { get; }

        string Url { get; }

        string DataPath { get; }

        string Password { get; }

        Dictionary<string, string> HackPayload { get; }

        string SoftwareName { get; }

        string SoftwareVersion { get; }
    }
}
