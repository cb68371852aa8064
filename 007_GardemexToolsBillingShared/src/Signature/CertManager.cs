namespace Gardemex.Tools.Billing.Shared.Signature
{
    /// <summary>
    /// Holds the PKCS#12 certificate path and its password, which are handed to xmlsec1 as given.
    /// </summary>
    public class CertManager
    {
        // The complete path of the certificate.
        public readonly string Path;
        // The password associated with the certificate.
        public readonly string Pwd;

        /// <summary>
        /// Constructor of the class. Nothing fancy here.
        /// </summary>
        public CertManager(string path, string pwd)
        {
            Path = path;
            Pwd = pwd;
        }
    }
}
