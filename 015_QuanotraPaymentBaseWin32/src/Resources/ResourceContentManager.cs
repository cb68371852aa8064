/*
 * Reads files from a Resources folder beside an assembly on disk, returning raw bytes or text
 * decoded as UTF-8 or Windows-1252. Text reads go through the byte read. Any read failure becomes
 * a ResourceException with UnknownError that keeps the original message and inner exception.
 */
using System;
using System.IO;
using System.Reflection;
using System.Resources;
using Quanotra.Payment.Base.Config;
using Quanotra.Payment.Base.Core;
using Quanotra.Payment.Base.Exceptions;
using Quanotra.Payment.Base.Extensions;
using Quanotra.Payment.Base.Resources;

namespace Quanotra.Payment.Base.Win32.Resources
{
    /// <summary>
    /// Quanotra implementation of the <see cref="IResourceContentManager"/> interface.
    /// </summary>
    internal sealed class ResourceContentManager : IResourceContentManager
    {
        /// <summary>
        /// Gets a text resource content, decoded with the given encoding.
        /// </summary>
        public string GetTextResourceContent(string filePath, ResourceEncodings encoding = ResourceEncodings.UTF8)
        {
            switch (encoding)
            {
                case ResourceEncodings.UTF8:
                    return this.GetRawResourceContent(filePath).ToUTF8String();

                case ResourceEncodings.Win1252:
                    return this.GetRawResourceContent(filePath).ToWin1252String();

                // Only the two listed encodings are handled. Any other enum value throws
                // ArgumentException before the file is touched.
                default:
                    throw new ArgumentException("Invalid encoding");
            }
        }

        /// <summary>
        /// Gets a binary resource content as a byte stream
        /// </summary>
        public byte[] GetRawResourceContent(string filePath)
        {
            // GetCallingAssembly gives the assembly of the direct caller. For text reads that is
            // this assembly, because GetTextResourceContent makes the call.
            var uriPath = new Uri(Assembly.GetCallingAssembly().CodeBase);
            var callingAssemblyPath = Path.GetDirectoryName(Uri.UnescapeDataString(uriPath.AbsolutePath));

            var resourcePath = Path.Combine(callingAssemblyPath, "Resources", filePath);
            try
            {
                return File.ReadAllBytes(resourcePath);
            }
            catch (Exception exception)
            {
                throw new ResourceException(exception.Message, ResourceException.UnknownError, exception);
            }
        }
    }
}
