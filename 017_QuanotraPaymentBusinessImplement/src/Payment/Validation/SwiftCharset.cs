using System.Text.RegularExpressions;

namespace Quanotra.Payment.Business.Implementation.Payment.Validation
{
    /// <summary>
    /// The characters the Swiss payment standards accept in text fields: Latin letters with the
    /// Swiss accents and umlauts, digits, space and a set of signs.
    /// </summary>
    internal sealed class SwiftCharset
    {
        public static readonly SwiftCharset Instance = new SwiftCharset();

        private static readonly Regex Pattern = new Regex(
            @"\A[A-Za-z0-9 .,;:'+\-/()?*\[\]{}\\`´~!""#%&<>÷=@_$£àáâäçèéêëìíîïñòóôöùúûüýßÀÁÂÄÇÈÉÊËÌÍÎÏÒÓÔÖÙÚÛÜÑ]*\z");

        private SwiftCharset()
        {
        }

        public bool Match(string text)
        {
            return Pattern.IsMatch(text);
        }
    }
}
