/*
 * Holds one group of files of a single format with a version string that defaults to empty; every
 * value is fixed at construction.
 */
using System.Collections.Generic;
using Quanotra.Payment.Base.Utils;
using Quanotra.Payment.Business.Format;

namespace Quanotra.Payment.Business.Implementation.Format
{
	internal class FileClass : IFileClass
	{
		public FileClass(FileFormats format, IEnumerable<IFile> files, string version = "")
		{
			Format = format;
			Files = files;
			Version = version;
		}

		public FileFormats Format { get; }

		public string Version { get; }

		public IEnumerable<IFile> Files { get; }
	}
}
