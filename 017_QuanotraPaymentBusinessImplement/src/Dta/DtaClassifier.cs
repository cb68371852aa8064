/*
 * Sorts incoming files by name alone: a name with at least one character before a .dta, .txt, .DTA
 * or .TXT ending is accepted, and any other file is logged and reported as invalid. Accepted files
 * go into a single Dta file class with version "1", so the result always holds exactly one Dta
 * entry, even when its file list is empty.
 */
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using Quanotra.Payment.Base;
using Quanotra.Payment.Base.Config;
using Quanotra.Payment.Base.Utils;
using Quanotra.Payment.Business.Dta;
using Quanotra.Payment.Business.Format;
using Quanotra.Payment.Business.Implementation.Format;
using Quanotra.Payment.Storage.Log;

namespace Quanotra.Payment.Business.Implementation.Dta
{
	internal class DtaClassifier : IDtaClassifier
	{
		private readonly Regex DtaFileNamePattern;

		public DtaClassifier()
		{
			// Each ending must be wholly lower or wholly upper case, so "a.Dta" fails while
			// "a.DTA" passes.
			DtaFileNamePattern = new Regex(@"^.+\.(dta|txt|DTA|TXT)$");
		}

		public IFileClassification Classify(IUserConfig config, IEnumerable<IFile> files)
		{
			// Group the files based on their extensions sub classes.
			var dtaFiles = new List<IFile>();
			var invalidFiles = new List<string>();

			foreach (var file in files)
			{
				// Checking the extension.

				if (DtaFileNamePattern.Match(file.FileName).Success)
				{
					dtaFiles.Add(file);
				}
				else
				{
					invalidFiles.Add(file.FileName);
					InterfaceProvider.Provide<ILogger>().WriteLine(config, $"Business::Dta - File {file.FileName} does not have a valid dta format or extension and is ignored");
				}
			}

			var fileClass = new FileClass(FileFormats.Dta, dtaFiles, "1");

			var validClasses = new Dictionary<FileFormats, IEnumerable<IFileClass>>()
			{
				{FileFormats.Dta, new List<IFileClass>() {fileClass}}
			};

			return new FileClassification(validClasses, invalidFiles);
		}
	}
}
