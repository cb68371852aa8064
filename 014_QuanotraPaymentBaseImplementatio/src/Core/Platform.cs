/*
 * Answers runtime and operating-system questions from Environment.OSVersion, the presence of the
 * Mono.Runtime type and one macOS system file. It also reports the folder of the running
 * executable.
 */
using System;
using System.Diagnostics;
using System.IO;
using Quanotra.Payment.Base.Core;

namespace Quanotra.Payment.Base.Implementation.Core
{
    internal class Platform : IPlatform
    {
        public bool IsRunningOnMono()
        {
            // Mono defines a type with this name, so the lookup returns null under other runtimes;
            // IsRunningOnDotNet treats every non-Mono runtime as .NET.
            return Type.GetType("Mono.Runtime") != null;
        }

        public bool IsRunningOnDotNet()
        {
            return !this.IsRunningOnMono();
        }

        public bool IsRunningOnWindows()
        {
            return Environment.OSVersion.Platform == PlatformID.Win32NT;
        }

        public bool IsRunningOnLinux()
        {
            return Environment.OSVersion.Platform == PlatformID.Unix && !this.IsRunningOnMacOS();
        }

        public bool IsRunningOnMacOS()
        {
            // A Unix platform ID together with this system file also counts as macOS, which is why
            // IsRunningOnLinux excludes macOS explicitly.
            return Environment.OSVersion.Platform == PlatformID.MacOSX
                || (Environment.OSVersion.Platform == PlatformID.Unix
                    && File.Exists("/System/Library/CoreServices/SystemVersion.plist"));
        }

        public Platforms GetPlatform()
        {
            // Only Win32NT counts as Windows. The checks run in this order, and anything unmatched
            // falls through to Unknown.
            if (this.IsRunningOnWindows())
            {
                return Platforms.Windows;
            }

            if (this.IsRunningOnLinux())
            {
                return Platforms.Linux;
            }

            if (this.IsRunningOnMacOS())
            {
                return Platforms.OSX;
            }

            return Platforms.Unknown;
        }

        public string GetProgramFolderPath()
        {
            return Path.GetDirectoryName(Process.GetCurrentProcess().MainModule.FileName);
        }
    }
}
