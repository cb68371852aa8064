/*
 * Contract for sorting a set of input files into one classification, read under the user's
 * configuration.
 */
using Quanotra.Payment.Base.Config;
using Quanotra.Payment.Base.Utils;
using Quanotra.Payment.Business.Format;


namespace Quanotra.Payment.Business.Bvr
{
    public interface IBvrClassifier
    {
        IFileClassification Classify(IUserConfig config, System.Collections.Generic.IEnumerable<IFile> files);
    }
}
