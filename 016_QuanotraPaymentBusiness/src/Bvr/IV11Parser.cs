/*
 * Contract for building one notification from a single text line, tagged with the given
 * identification and read under the user's configuration.
 */
using Quanotra.Payment.Base.Config;
using Quanotra.Payment.Base.Utils;

using Quanotra.Payment.Business.Format;

using Quanotra.Payment.Model.Bvr;

namespace Quanotra.Payment.Business.Bvr
{
    public interface IV11Parser
    {
        IBvrNotification FromLine(IUserConfig config, string identification, string line);
    }
}
