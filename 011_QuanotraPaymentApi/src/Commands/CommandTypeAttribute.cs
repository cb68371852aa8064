namespace Quanotra.Payment.Api.Commands
{
	using Quanotra.Payment.Api.Responses;
	using System;

	/// <summary>
	/// Describes a command class: its type, the flux it belongs to and how it calls back.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class)]
	public sealed class CommandTypeAttribute : Attribute
	{
		public CommandTypeAttribute(CommandTypes type, FluxTypes flux, CommandCallbackTypes callback)
		{
			this.Type = type;
			this.Flux = flux;
			this.Callback = callback;
		}

		public CommandTypes Type { get; }

		public FluxTypes Flux { get; }

		public CommandCallbackTypes Callback { get; }
	}

	/// <summary>
	/// How a command answers its caller.
	/// </summary>
	public enum CommandCallbackTypes
	{
		Synchronous,
		Async,
		Flux
	}
}
