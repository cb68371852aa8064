/*
 * Takes a biller ID from a file name without its extension. The name must be at least 17
 * characters of only digits and underscores, or XmlFormatException is thrown, and the first 17 are
 * returned.
 */
using System.IO;
using System.Linq;
using Gardemex.Tools.Billing.Shared.Core;
using Gardemex.Tools.Billing.Shared.Exception;

namespace Gardemex.Tools.Billing.Yellowbill.Engine
{
    public static class YellowbillExtractor
    {
        public static string GetBillerIdFromFilePath(string path)
        {
            var fileName = Path.GetFileNameWithoutExtension(path);

            if (fileName.Length < 17 || fileName.Any(c => c != '_' && !char.IsDigit(c)))
            {
                throw new XmlFormatException(ErrorHandlers.BillerIdError, fileName);
            }

            return fileName.Substring(0, 17);
        }
    }
}
