/*
 * Base for the archive extractors. Unarchive is Extract with an empty filter, which keeps every
 * entry that is not a directory.
 */
using System.Collections.Generic;
using Quanotra.Payment.Base.Utils;
using Quanotra.Payment.Base.Utils.Unarchive;

namespace Quanotra.Payment.Base.Implementation.Utils.Unarchive
{
    internal abstract class Unarchiver : IUnarchiver
    {
        public abstract IEnumerable<IFile> Extract(IFile archive, params string[] extensions);

        public IEnumerable<IFile> Unarchive(IFile archive)
        {
            return Extract(archive, new string[0]);
        }
    }
}
