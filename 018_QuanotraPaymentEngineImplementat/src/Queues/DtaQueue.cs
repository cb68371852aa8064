using System.Collections.Generic;
using System.Linq;
using Quanotra.Payment.Base;
using Quanotra.Payment.Base.Config;
using Quanotra.Payment.Engine.Exceptions;
using Quanotra.Payment.Engine.Queues;
using Quanotra.Payment.Model.Dta;
using Quanotra.Payment.Storage.Exceptions;
using Quanotra.Payment.Storage.Store;

namespace Quanotra.Payment.Engine.Implementation.Queues
{
	/// <summary>
	/// Implementation of <see cref="IDtaQueue" />
	/// </summary>
	internal class DtaQueue : IDtaQueue
	{
		private readonly IStore Store;

		public DtaQueue()
		{
			// The store is resolved once per instance, so every call on this queue uses the same
			// store object.
			this.Store = InterfaceProvider.Provide<IStore>();
		}

		/// <summary>
		/// Add dta files to the <see cref="DtaStatuses.Received" /> list.<para />
		/// Placing an already received dta in this list a second time will have no effect.
		/// </summary>
		/// <param name="config">System config <see cref="IUserConfig" /></param>
		/// <param name="dtaFiles">Any number of dta files <see cref="IDtaFile" /></param>
		/// <exception cref="EngineOperationException">Could not add element</exception>
		public void AddDtaFiles(IUserConfig config, params IDtaFile[] dtaFiles)
		{
			var factory = InterfaceProvider.Provide<IDtaFileFactory>();
			foreach (var dtaFile in dtaFiles)
			{
				// Serialization happens before the try block, so a failure in the factory escapes
				// without being wrapped in an EngineOperationException.
				var json = factory.ExportToJson(dtaFile);
				try
				{
					// The duplicate check covers both the Received and Transmitted lists, so a
					// file already sent is not queued again under the same file name.
					if (!this.DtaExists(config, dtaFile.FileName))
					{
						this.Store.AddElementToQueue(config, "Dta", DtaStatuses.Received.ToString(), dtaFile.FileName, json);
					}
				}
				catch (StoreException ex)
				{
					// Files earlier in the array stay added when a later one fails; there is no
					// rollback.
					throw new EngineOperationException($"Could not add to the Received list the dta with file name {dtaFile.FileName}", ex);
				}
			}
		}

		/// <summary>
		/// Move dta files from the <see cref="DtaStatuses.Received" /> list to the <see cref="DtaStatuses.Transmitted" /> list
		/// </summary>
		/// <param name="config">System config <see cref="IUserConfig" /></param>
		/// <param name="dtaFileNames">Any number of dta file names</param>
		/// <exception cref="EngineOperationException">Could not move element</exception>
		public void SetDtaTransmitted(IUserConfig config, params string[] dtaFileNames)
		{
			foreach (var dtaFileName in dtaFileNames)
			{
				try
				{
					// Each file is moved on its own, so a failure leaves the earlier names already
					// in Transmitted.
					this.Store.ChangeElementStatus(config, "Dta", dtaFileName, DtaStatuses.Received.ToString(), DtaStatuses.Transmitted.ToString());
				}
				catch (StoreException ex)
				{
					throw new EngineOperationException($"Could not move the dta with file name {dtaFileName} from the Received to the Transmitted list", ex);
				}
			}
		}

		/// <summary>
		/// Check in both lists of the dta queue if the dta file does exist.
		/// </summary>
		/// <param name="config">System config <see cref="IUserConfig" /></param>
		/// <param name="dtaFileName">A dta file name</param>
		/// <returns><c>True</c> if the dta file does exist in any queue list, <c>false</c> otherwise</returns>
		public bool DtaExists(IUserConfig config, string dtaFileName)
		{
			// Short-circuit: the Transmitted list is only queried when the name is not in
			// Received.
			return this.Store.ElementDoesExistInQueue(config, "Dta", DtaStatuses.Received.ToString(), dtaFileName) ||
				   this.Store.ElementDoesExistInQueue(config, "Dta", DtaStatuses.Transmitted.ToString(), dtaFileName);
		}

		/// <summary>
		/// Get all dta files in the <see cref="DtaStatuses.Received" /> list.
		/// </summary>
		/// <param name="config">System config <see cref="IUserConfig" /></param>
		/// <returns>All <see cref="DtaStatuses.Received" /> dta files <see cref="IDtaFile" /></returns>
		public IEnumerable<IDtaFile> GetReceivedDta(IUserConfig config)
		{
			// ToList forces the lazy iterator here, so every stored entry is read and deserialized
			// before the caller sees any of them.
			return this.GetReceivedDtaExpression(config).ToList();
		}

		private IEnumerable<IDtaFile> GetReceivedDtaExpression(IUserConfig config)
		{
			var factory = InterfaceProvider.Provide<IDtaFileFactory>();

			foreach (var dtaFileId in this.Store.GetAllElementsIdsFromQueue(config, "Dta", DtaStatuses.Received.ToString()))
			{
				var json = this.Store.GetElementFromQueue(config, "Dta", DtaStatuses.Received.ToString(), dtaFileId).Content;
				yield return factory.CreateFromJson(json);
			}
		}
	}
}
