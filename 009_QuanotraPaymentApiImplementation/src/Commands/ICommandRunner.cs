using Quanotra.Payment.Api.Commands;
using Quanotra.Payment.Api.Implementation.Fluxes;
using Quanotra.Payment.Engine;
using Quanotra.Payment.Storage.Log;
using System.Threading;
using System.Threading.Tasks;

namespace Quanotra.Payment.Api.Implementation.Commands
{
	/// <summary>
	/// Common interface of the command runners.
	/// </summary>
	internal interface ICommandRunner<out T> where T : ICommand
	{
		/// <summary>
		/// Set the context in which the command process will be executed
		/// </summary>
		/// <param name="command">The command to process</param>
		/// <param name="engineProvider">The engine engine provider.</param>
		/// <param name="fluxesManager">The manager for the transmission fluxes.</param>
		/// <param name="observer">The result observer</param>
		/// <param name="ct">The cancellation token</param>
		void SetContext(ICommand command, IEngineProvider engineProvider, FluxesManager fluxesManager, System.IObserver<IApiResponse> observer, CancellationToken ct);

		/// <summary>
		/// Process the command, which can modify the engine and emit answers and reports as a result.
		/// </summary>
		/// <returns>A task handling the processing.</returns>
		Task Run();
	}
}
