/*
 * Contract for a disposable logger that writes exceptions, formatted text, plain messages or empty
 * lines under a user configuration.
 */
namespace Quanotra.Payment.Storage.Log
{
    using Base.Config;
    using System;

    public interface ILogger : IDisposable
    {
        void WriteLine(IUserConfig config, Exception ex, int depth = 0);
        void WriteLine(IUserConfig config, string format, params object[] args);
        void WriteLine(IUserConfig config);
        void WriteLine(IUserConfig config, string message);
        /// <summary>
        /// Adds a Dispose overload that takes an issuer string, next to IDisposable's parameterless
        /// one.
        /// </summary>
        void Dispose(string issuer);
    }
}
