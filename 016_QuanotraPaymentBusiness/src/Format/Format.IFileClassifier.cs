using Quanotra.Payment.Base.Config;
using Quanotra.Payment.Base.Utils;

using System.Collections.Generic;

namespace Quanotra.Payment.Business.Format
{
	/// <summary>
	/// Classificateur de fichier virtuel.
	/// </summary>
	public interface IFileClassifier
	{
		/// <summary>
		/// Classifie les fichiers virtuels selon leurs formats.
		/// </summary>
		/// <param name="config">Configuration utilisateur courante.</param>
		/// <param name="files">Liste des fichiers à classifier.</param>
		/// <returns>Résultat de la classification.</returns>
		IFileClassification Classify(IUserConfig config, IEnumerable<IFile> files);
	}
}
