/*
 * Reads files from a Resources folder next to the calling assembly, either as raw bytes or decoded
 * as UTF-8 or Windows-1252 text.
 */
using System;
using System.IO;
using System.Reflection;
using Quanotra.Payment.Base.Exceptions;
using Quanotra.Payment.Base.Extensions;
using Quanotra.Payment.Base.Resources;

namespace Quanotra.Payment.Base.Implementation.Resources
{
	internal sealed class ResourceContentManager : IResourceContentManager
	{
        public string GetTextResourceContent(string filePath,
            ResourceEncodings encoding = ResourceEncodings.Utf8)
		{
			// Enum values other than the two handled ones throw ArgumentException.
			switch (encoding)
			{
				case ResourceEncodings.Utf8:
					return GetRawResourceContent(filePath).ToUTF8String();
				case ResourceEncodings.Win1252:
					return GetRawResourceContent(filePath).ToWin1252String();
				default:
					throw new ArgumentException("Invalid encoding");
			}
		}

		public byte[] GetRawResourceContent(string filePath)
		{
            // The folder is resolved from the calling assembly's file location; unescaping turns
            // encoded characters such as %20 back into spaces.
            var assemblyPath = new Uri(Assembly.GetCallingAssembly().CodeBase);

            // For example, an assembly at /app/Base.dll and filePath "x/y.txt" give
            // /app/Resources/x/y.txt.
            var resourcePath = Path.Combine(Path.GetDirectoryName(Uri.UnescapeDataString(assemblyPath.AbsolutePath)), "Resources", filePath);

			try
			{
				return File.ReadAllBytes(resourcePath);
			}
			catch (Exception e)
			{
				// Any read failure, including a missing file, is rethrown as a ResourceException
				// of type UnknownError.
				throw new ResourceException(e.Message, ResourceException.Errors.UnknownError, e);
			}
		}
	}
}
