/*
 * Static helpers for runtime and OS detection, the executable and temp folder paths, and temp file
 * names. Mono is detected by the presence of the Mono.Runtime type, and several helpers branch on
 * it. Initialize should run before any HTTPS traffic, because on Mono it installs the certificate
 * validation callback that ServicePointManager uses for the whole process.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;

namespace Gardemex.Tools.Billing.Shared.Core
{
    public class Platform
    {
        #region Public methods
        public static void Initialize()
        {
            FixCertificateValidation();
        }

        public static bool IsRunningOnMono()
        {
            return Type.GetType("Mono.Runtime") != null;
        }

        public static bool IsRunningOnDotNet()
        {
            return !IsRunningOnMono();
        }

        public static bool IsRunningOnWindows()
        {
            return Environment.OSVersion.Platform == PlatformID.Win32NT;
        }

        public static bool IsRunningOnLinux()
        {
            return Environment.OSVersion.Platform == PlatformID.Unix;
        }

        public static bool IsRunningOnMacOS()
        {
            return Environment.OSVersion.Platform == PlatformID.MacOSX;
        }

        public static string GetAbsoluteExecutablePath()
        {
            // Returns the first command-line element as the process received it;
            // GetAbsoluteExecutableDir takes the directory part of it.
            return Environment.GetCommandLineArgs()[0];
        }

        public static string GetAbsoluteExecutableDir()
        {
            return Path.GetDirectoryName(GetAbsoluteExecutablePath());
        }

        public static string GetTempFolderPath()
        {
            if (!IsRunningOnMono())
            {
                return Path.GetTempPath();
            }
            else
            {
                // On Mono, the path comes from the TMP variable, or from the system temp path if that is unset.
                return Environment.GetEnvironmentVariable("TMP") ?? Path.GetTempPath();
            }
        }

        public static string GetTempFileName()
        {
            if (IsRunningOnMono())
            {
                // On Mono only a random name in the temp folder is composed and no file is
                // created. On .NET, Path.GetTempFileName creates an empty file with a unique name.
                return Path.Combine(GetTempFolderPath(), Path.GetRandomFileName());
            }
            else
            {
                return Path.GetTempFileName();
            }
        }
        #endregion // Public methods

        #region Private methods
        private static void FixCertificateValidation()
        {
            // SSL certificate validation
            // If security error persists try sudo mozroots --import --sync as suggested in: https://stackoverflow.com/questions/11635235/could-not-establish-secure-channel-for-ssl-tls-with-authority/11635995#11635995
            if (IsRunningOnMono())
            {
                ServicePointManager.ServerCertificateValidationCallback = new RemoteCertificateValidationCallback(CertValidationCb);
            }
        }

        private static bool CertValidationCb(object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors sslPolicyErrors)
        {
            // Accepts the certificate only when the chain and host name validated with no
            // SslPolicyErrors.
            return sslPolicyErrors == SslPolicyErrors.None;
        }
        #endregion // Private methods
    }
}
