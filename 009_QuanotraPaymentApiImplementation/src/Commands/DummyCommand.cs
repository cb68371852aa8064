using System;
using Quanotra.Payment.Api.Commands;
using Quanotra.Payment.Api.Responses;
using Quanotra.Payment.Base.Config;
using Quanotra.Payment.Base.Extensions;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Quanotra.Payment.Api.Implementation.Commands
{
  /// <summary>
  /// The dummy command.
  /// </summary>
  [CommandType(
     CommandTypes.Dummy,
     FluxTypes.Messages,
     CommandCallbackTypes.Synchronous)]
  sealed class DummyCommand : Command
  {
    /// <summary>
    /// Initializes a new instance of the <see cref="DummyCommand" /> class.
    /// </summary>
    /// <param name="identification">The identification.</param>
    /// <param name="userConfig">The user config.</param>
    /// <param name="payload">The payload.</param>
    public DummyCommand(
      Guid identification,
      IUserConfig userConfig,
      string payload)
      : base(identification, userConfig, CommandTypes.Dummy, FluxTypes.Messages)
    {
      // Payload can be any string, null included.
      this.Payload = payload;
    }

    public string Payload
    {
      get;
    }

    /// <summary>
    /// Does not call base.Check, so not even the base rules run for this command.
    /// </summary>
    public override void Check()
    {

    }
  }
}
