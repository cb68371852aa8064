using System;
using System.Diagnostics;
using System.IO;
using Quanotra.Payment.Base.Core;

namespace Quanotra.Payment.Base.Win32.Core
{
    /// <summary>
    /// Quanotra implementation of the <see cref="IPlatform"/> interface.
    /// </summary>
    internal class Platform : IPlatform
    {
        public bool IsRunningOnMono()
        {
            // The Mono runtime defines this type, and the .NET Framework does not.
            return Type.GetType("Mono.Runtime") != null;
        }

        public bool IsRunningOnDotNet()
        {
            // Any runtime that is not Mono counts as .NET.
            return !this.IsRunningOnMono();
        }

        public bool IsRunningOnWindows()
        {
            return Environment.OSVersion.Platform == PlatformID.Win32NT;
        }

        public bool IsRunningOnLinux()
        {
            // On Mono, the behavior varies by OS, on some versions of OSX it's Unix.
            return Environment.OSVersion.Platform == PlatformID.Unix && !this.IsRunningOnMacOS();
        }

        public bool IsRunningOnMacOS()
        {
            // On Mono, the behavior varies by OS, on some versions of OSX it's Unix.
            return Environment.OSVersion.Platform == PlatformID.MacOSX
                || (Environment.OSVersion.Platform == PlatformID.Unix && Directory.Exists("/System/Library/CoreServices"));
        }

        public Platforms GetPlatform()
        {
            // The checks run in order, and the first match decides the result.
            if (this.IsRunningOnWindows())
            {
                return Platforms.Windows;
            }
            else if (this.IsRunningOnLinux())
            {
                return Platforms.Linux;
            }
            else if (this.IsRunningOnMacOS())
            {
                return Platforms.MacOS;
            }

            // FreeBSD and NetBSD not taken into account.
            return Platforms.Unknown;
        }

        /// <summary>
        /// This is the folder of the running executable, not the folder of this library.
        /// </summary>
        public string GetProgramFolderPath()
        {
            return Path.GetDirectoryName(Process.GetCurrentProcess().MainModule.FileName);
        }
    }
}
