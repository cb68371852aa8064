/*
 * Contract for asking which runtime and operating system the code runs on; GetPlatform also
 * reports the system as a single Platforms value.
 */
namespace Quanotra.Payment.Base.Core
{
    public interface IPlatform
    {
        bool IsRunningOnMono();

        bool IsRunningOnDotNet();

        bool IsRunningOnWindows();

        bool IsRunningOnLinux();

        bool IsRunningOnMacOS();

        Platforms GetPlatform();
    }

    public enum Platforms
    {
        Windows,
        Linux,
        OSX,
        Unknown,
    }
}
