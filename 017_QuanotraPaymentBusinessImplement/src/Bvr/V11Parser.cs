/*
 * Builds one BVR notification from a single V11 record line, choosing the generator method by the
 * line's length.
 */
using Quanotra.Payment.Business.Bvr;
using Quanotra.Payment.Model.Bvr;
using Quanotra.Payment.Base;
using Quanotra.Payment.Base.Config;
using Quanotra.Payment.Base.Utils;
using Quanotra.Payment.Base.Extensions;
using Quanotra.Payment.Business.Implementation.Bvr.Parsers;


namespace Quanotra.Payment.Business.Implementation.Bvr
{
    internal class V11Parser : IV11Parser
    {
        public IBvrNotification FromLine(IUserConfig config, string identification, string line)
        {
            // A line of at most 128 characters goes to the type 3 generator; anything longer, such
            // as a 200-character line, is handled as type 4.
            if (line.Length <= 128)
            {
                return new V11Generator().GenerateFromType3Line(config, identification, line);
            }

            return new V11Generator().GenerateFromType4Line(config, identification, line);
        }

    }
}
