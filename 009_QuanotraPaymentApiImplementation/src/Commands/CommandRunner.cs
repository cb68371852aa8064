using Quanotra.Payment.Api.Commands;
using Quanotra.Payment.Api.Implementation.Fluxes;
using Quanotra.Payment.Api.Implementation.Responses;
using Quanotra.Payment.Api.Responses;
using Quanotra.Payment.Api.Responses.Codes;
using Quanotra.Payment.Base;
using Quanotra.Payment.Base.Config;
using Quanotra.Payment.Base.Utils;
using Quanotra.Payment.Engine;
using Quanotra.Payment.Engine.Tff;
using Quanotra.Payment.Storage.Log;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;

namespace Quanotra.Payment.Api.Implementation.Commands
{
	/// <summary>
	/// Common interface of the command processors
	/// </summary>
	internal abstract class CommandRunner<T> : ICommandRunner<ICommand>
	{
		/// <summary>
		/// The logger is resolved once per runner, so it is available even before SetContext is
		/// called.
		/// </summary>
		public CommandRunner()
		{
			this.Logger = InterfaceProvider.Provide<ILogger>();
		}

		#region ICommandRunner Members
		/// <summary>
		/// Set the context in which the command process will be executed
		/// </summary>
		/// <param name="command">The command to process</param>
		/// <param name="engineProvider">The engine engine provider.</param>
		/// <param name="fluxesManager">The manager for the transmission fluxes.</param>
		public void SetContext(ICommand command, IEngineProvider engineProvider, FluxesManager fluxesManager, IObserver<IApiResponse> observer, CancellationToken ct)
		{
			// The cast goes through object because T has no constraint. A command that is not a T
			// throws InvalidCastException here.
			this.Command = (T)(object)command;
			this.EngineProvider = engineProvider;
			this.FluxesManager = fluxesManager;
			this.Observer = observer;
			this.Token = ct;

			// Progress is sent to the same observer and honours the same token as the runner's own
			// responses.
			this.Completion = new CommandCompletion(observer, command, ct);
		}

		/// <summary>
		/// Process the command, which can modify the engine and emit answers and reports as a result.
		/// </summary>
		/// <returns>A task handling the processing.</returns>
		public virtual async Task Run()
		{
			// The base runner does nothing. Each command overrides Run with its own processing.
			await Task.FromResult(true); // Just to avoid the build warning
		}
		#endregion

		/// <summary>
		/// Every response goes through Observer, so SetContext must have been called first.
		/// </summary>
		protected void DispatchEvent(Guid commandId, IEvent evt, IUserConfig config)
		{
			this.Observer.OnNext(ResponseConstructor.GenerateEvent(config, commandId, evt));
		}

		/// <summary>
		/// Warnings use the same observer as events, tagged with the command identification.
		/// </summary>
		protected void DispatchWarning(Guid commandId, IUserConfig config, WarningCodes code, string message)
		{
			this.Observer.OnNext(ResponseConstructor.GenerateWarning(config, commandId, code, message));
		}

		protected IEnumerable<IFile> GetInputFiles()
		{
			Command cmd = this.Command as Command;

			BindingFlags flags = BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Public;

			// Files is looked up by reflection, including non-public members, so any command type
			// can supply it. Commands without the property contribute an empty list.
			IEnumerable<IFile> inputFiles = cmd.GetType().GetProperty("Files", flags) == null ? new List<IFile>() : (IEnumerable<IFile>)cmd.GetType().GetProperty("Files", flags).GetValue(cmd);

			// ToEnumerable is lazy and blocks while it iterates until the folder's observable
			// produces each file.
			IEnumerable<IFile> tffFiles = this.EngineProvider.Get<ITemporaryFilesFolder>().GetAllFiles(cmd.UserConfig).ToEnumerable();

			// Folder files come first, followed by the command's own files. A null Files value
			// yields only the folder files.
			return inputFiles == null ? tffFiles : tffFiles.Concat(inputFiles);
		}

		/// <summary>
		/// The command that needs processing
		/// </summary>
		protected T Command;

		/// <summary>
		/// The Payment Engine
		/// </summary>
		protected IEngineProvider EngineProvider;

		/// <summary>
		/// The flux manager
		/// </summary>
		protected FluxesManager FluxesManager;

		/// <summary>
		/// The observer which will receive the responses
		/// </summary>
		protected IObserver<IApiResponse> Observer;

		/// <summary>
		/// The cancellation token associated to this task
		/// </summary>
		protected CancellationToken Token;

		/// <summary>
		/// The completion instance for progress dispatching
		/// </summary>
		protected CommandCompletion Completion;

		/// <summary>
		/// This is set only in the constructor and shared by all derived runners.
		/// </summary>
		protected readonly ILogger Logger;
	}
}
