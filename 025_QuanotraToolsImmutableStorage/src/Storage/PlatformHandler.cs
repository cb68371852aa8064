using System;

using System.Globalization;
using System.IO;
using System.Reflection;

namespace Quanotra.Tools.ImmutableStorage.Storage
{
    /// <summary>
    /// Utility object to handle the correct running of the native library
    /// </summary>
    class PlatformHandler
    {
        /// <summary>
        /// Instance of the singleton
        /// </summary>
        private static PlatformHandler instance;

        /// <summary>
        /// Private so that callers go through Instance.
        /// </summary>
        private PlatformHandler()
        {
        }

        /// <summary>
        /// Handle the correct running of the native library, 
        /// depending on the operating system
        /// </summary>
        public void HandlePlaftorm()
        {
            // On .NET Framework, macOS usually reports itself as Unix, which is why the Unix
            // branch also sets the macOS variable.
            var operatingSystem = Environment.OSVersion.Platform;

            switch (operatingSystem)
            {
                case PlatformID.Unix:
                    this.HandleUnix();
                    break;
                case PlatformID.MacOSX:
                    this.HandleOsx();
                    break;
            }
        }

        /// <summary>
        /// Gets the singleton instance of the PlatformHandler
        /// </summary>
        public static PlatformHandler Instance
        {
            get
            {
                // Lazy creation without a lock: two threads on first access may each build an
                // instance, which is harmless because the type holds no state.
                if (instance == null)
                {
                    instance = new PlatformHandler();
                }

                return instance;
            }
        }

        /// <summary>
        /// Handle the correct running of the native library, 
        /// when the operating system is OSX
        /// </summary>
        private void HandleOsx()
        {
            this.HandleNativeLibPath("osx", "DYLD_LIBRARY_PATH");
        }

        /// <summary>
        /// Handle the correct running of the native library, 
        /// when the operating system is UNIX
        /// </summary>
        private void HandleUnix()
        {
            this.HandleNativeLibPath("linux", "LD_LIBRARY_PATH");
            // Both variables are set on Unix because the reported platform alone does not separate
            // Linux from macOS.
            this.HandleNativeLibPath("osx", "DYLD_LIBRARY_PATH");
        }

        /// <summary>
        /// Handle the setting of the PATH variable
        /// </summary>
        /// <param name="nativeLibSubFolder">Sub-folder of the native library</param>
        /// <param name="envVariableName">Name of the environment variable</param>
        private void HandleNativeLibPath(string nativeLibSubFolder, string envVariableName)
        {
            // The escaped code base is turned back into a local path so that folders with spaces
            // or special characters resolve correctly.
            var codeBase = Assembly.GetExecutingAssembly().EscapedCodeBase;
            var currentPath = Path.GetDirectoryName(new Uri(codeBase).LocalPath);
            var nativeLibPath = Path.Combine(Path.Combine(currentPath, "NativeBinaries"), nativeLibSubFolder);

            // Prepends the native folder to the process-level value, so it is searched first. Each
            // call prepends again, so repeated calls grow the variable. If the process value is
            // empty, the result ends with a trailing colon.
            Environment.SetEnvironmentVariable(
                envVariableName,
                string.Format(
                    CultureInfo.InvariantCulture,
                    "{0}:{1}",
                    nativeLibPath,
                    Environment.GetEnvironmentVariable(envVariableName, EnvironmentVariableTarget.Process)),
                    EnvironmentVariableTarget.Process);

            Console.WriteLine(string.Format(
                    CultureInfo.InvariantCulture,
                    "Immutable storage. Env variable is {0}", 
                    Environment.GetEnvironmentVariable(envVariableName, EnvironmentVariableTarget.Process)));
        }
    }
}
