/*
 * Contract for writing lines, text or bytes to a path under a user configuration, either
 * synchronously or as a task.
 */
namespace Quanotra.Payment.Storage.File
{
    using Base.Config;
    using System.Collections.Generic;
    using System.Threading.Tasks;

    public interface IFileWriter
    {
        void Write(IUserConfig config, string path, IEnumerable<string> lines, bool append = false);
        void Write(IUserConfig config, string path, string content, bool append = false);
        /// <summary>
        /// The byte overloads have no append flag, unlike the line and text overloads, whose append
        /// flag defaults to false.
        /// </summary>
        void Write(IUserConfig config, string path, byte[] content);
        Task WriteAsync(IUserConfig config, string path, IEnumerable<string> lines, bool append = false);
        Task WriteAsync(IUserConfig config, string path, string content, bool append = false);
        Task WriteAsync(IUserConfig config, string path, byte[] content);
    }
}
