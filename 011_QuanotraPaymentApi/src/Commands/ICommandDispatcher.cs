/*
 * Runs commands asynchronously, notifies flux disposal for one issuer or for all, and disposes per
 * issuer or entirely.
 */
using Quanotra.Payment.Api.Responses.Types;
using Quanotra.Payment.Base.Config;

using System;
using System.Threading.Tasks;

namespace Quanotra.Payment.Api.Commands
{
	public interface ICommandDispatcher: IDisposable
	{
		Task Dispatch(ICommand command);

		Task NotifyFluxDisposing(string issuer);

		Task NotifyFluxesDisposing();
		
		void Dispose(string issuer);
	}
}
