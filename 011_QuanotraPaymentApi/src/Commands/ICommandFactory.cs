namespace Quanotra.Payment.Api.Commands
{
	using Quanotra.Payment.Base.Utils;

	/// <summary>
	/// Creates commands from their JSON representation and exports them back to JSON.
	/// </summary>
	public interface ICommandFactory : IJsonSerializable<ICommand>
	{
	}
}
