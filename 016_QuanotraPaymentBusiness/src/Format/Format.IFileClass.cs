using Quanotra.Payment.Base.Utils;

using System;
using System.Collections.Generic;

namespace Quanotra.Payment.Business.Format
{
	/// <summary>
	/// Classification d'un tableau de fichiers virtuels.
	/// </summary>
	public interface IFileClass
	{
		/// <summary>
		/// Every file in this class shares this format and the version below.
		/// </summary>
		FileFormats Format
		{
			get;
		}

		String Version
		{
			get;
		}

		IEnumerable<IFile> Files
		{
			get;
		}
	}
}
