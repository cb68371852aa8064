/*
 * Pairs a file name with its raw bytes; both are set once in the constructor.
 */
using Quanotra.Payment.Base.Utils;

namespace Quanotra.Payment.Base.Implementation.Utils
{
	internal class File : IFile
	{
		public File(string fileName, byte[] content)
		{
			FileName = fileName;
			Content = content;
		}

		public string FileName { get; }
		public byte[] Content { get; }
	}
}
