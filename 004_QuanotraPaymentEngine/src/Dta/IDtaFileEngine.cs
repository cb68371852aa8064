/*
 * Declares operations to add, remove, fetch and check files stored per order Guid, with every call
 * scoped by a user configuration.
 */
using Quanotra.Payment.Base.Config;
using Quanotra.Payment.Base.Utils;
using System;

namespace Quanotra.Payment.Engine.Dta
{
	public interface IDtaFileEngine
	{
		void AddDtaFile(IUserConfig config, Guid dtaOrderId, IFile dtaFile);

		void RemoveDtaFiles(IUserConfig config, params Guid[] dtaOrdersIds);

		IFile GetDtaFile(IUserConfig config, Guid dtaOrderId);

		bool DtaFileExists(IUserConfig config, Guid dtaOrderId);
	}
}
