/*
 * Contract for turning a file classification into notifications, and for pulling the image files
 * out of that same classification.
 */
using System.Collections.Generic;
using Quanotra.Payment.Base.Config;
using Quanotra.Payment.Base.Utils;

using Quanotra.Payment.Business.Format;

using Quanotra.Payment.Model.Bvr;

namespace Quanotra.Payment.Business.Bvr
{
    public interface IBvrParser
    {
        /// <summary>
        /// Item1 holds the parsed notifications and Item2 a separate sequence of strings, both
        /// taken from one classification.
        /// </summary>
        System.Tuple<IEnumerable<IBvrNotification>, IEnumerable<string>> Parse
            (IUserConfig config, IFileClassification files);

        IEnumerable<IFile> ExtractImages(IUserConfig config, IFileClassification files);
    }
}
