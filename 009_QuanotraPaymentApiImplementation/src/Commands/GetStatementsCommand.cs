using System;
using Quanotra.Payment.Api.Commands;
using Quanotra.Payment.Api.Responses;
using Quanotra.Payment.Base.Config;

namespace Quanotra.Payment.Api.Implementation.Commands
{
  /// <summary>
  /// The get statements command.
  /// </summary>
  [CommandType(
    CommandTypes.GetStatements,
    FluxTypes.General,
    CommandCallbackTypes.Synchronous)]
  sealed class GetStatementsCommand : Command
  {
    /// <summary>
    /// Initializes a new instance of the <see cref="GetStatementsCommand"/> class.
    /// </summary>
    /// <param name="identification">The identification.</param>
    /// <param name="userConfig">The user configuration.</param>
    /// <param name="range">The number of statements per event.</param>
    public GetStatementsCommand(
      Guid identification,
      IUserConfig userConfig,
      int? range)
      : base(identification, userConfig, CommandTypes.GetStatements, FluxTypes.General)
    {
      this.Range = range;
    }

    public int? Range
    {
      get;
    }
  }
}
