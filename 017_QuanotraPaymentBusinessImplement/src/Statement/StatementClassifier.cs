/*
 * Sorts incoming statement files into recognized camt.053 version 4 documents and everything else.
 * Archives are expanded first, and each extracted file is accepted only if it has the camt.053
 * format and also deserializes with the version 4 serializer. Every other file is logged and
 * reported by name, and the definitions pass through unchanged into the resulting classification.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Quanotra.Payment.Base;
using Quanotra.Payment.Base.Config;
using Quanotra.Payment.Base.Extensions;
using Quanotra.Payment.Base.Utils;
using Quanotra.Payment.Business.Format;
using Quanotra.Payment.Business.Implementation.Format;
using Quanotra.Payment.Business.Implementation.Resources.Camt053.V4;
using Quanotra.Payment.Business.Implementation.Utils;
using Quanotra.Payment.Business.Statement;
using Quanotra.Payment.Model.Payment;
using Quanotra.Payment.Storage.Log;

namespace Quanotra.Payment.Business.Implementation.Statement
{
	internal class StatementClassifier : IStatementClassifier
	{
		public IFileClassification Classify(IUserConfig config, IEnumerable<IFile> files,
			IEnumerable<IPaymentFileDefinition> definitions)
		{
			var knownFiles = new List<BusinessFile>();
			var unknownFiles = new List<string>();

			// The query flattens archives, so one input can yield many entries, and the file
			// checked below is an extracted file rather than the original input.
			foreach (var file in from file in files from unArchivedFile in file.Unarchive() select unArchivedFile)
			{
					// Both checks must pass; a file with the camt.053 format that fails
					// deserialization is treated as unknown.
					if (file.IsOfType(FileFormats.Camt053) &&
						Utils.XmlExtensions.CanDeserializeXmlFile<Document>(XmlSerializers.Instance.Camt053v4, file))
					{
						// Accepted files are tagged with the camt.053 format and version "4".
						knownFiles.Add(
							new BusinessFile(file, FileFormats.Camt053, "4"));
					}
				else
				{
					unknownFiles.Add(file.FileName);
					InterfaceProvider.Provide<ILogger>()
						.WriteLine(config,
							string.Format(CultureInfo.InvariantCulture,
								"Business::Statement - File {0} does not have a valid camt053 format or extension and is ignored",
								file.FileName));
				}
			}

			// Unknown files are only recorded by name, never thrown as errors, so one bad file
			// does not stop the others from being classified.
			return new FileClassification(knownFiles, unknownFiles, definitions);
		}
	}
}
