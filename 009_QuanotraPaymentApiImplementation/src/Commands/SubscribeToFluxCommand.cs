using System;
using Quanotra.Payment.Api.Commands;
using Quanotra.Payment.Api.Responses;
using Quanotra.Payment.Base.Config;
using Quanotra.Payment.Base.Extensions;
using Quanotra.Payment.Base.Resources;
using Quanotra.Payment.Base.Utils;
using Quanotra.Payment.Model.Payment;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Quanotra.Payment.Api.Implementation.Commands
{
  /// <summary>
  /// The subscribe to flux command.
  /// </summary>
  [CommandType(
    CommandTypes.SubscribeToFlux,
    FluxTypes.General,
    CommandCallbackTypes.Flux)]
  sealed class SubscribeToFluxCommand : Command
  {
    /// <summary>
    /// Initializes a new instance of the <see cref="SubscribeToFluxCommand"/> class.
    /// </summary>
    /// <param name="identification">The identification.</param>
    /// <param name="userConfig">The user configuration.</param>
    /// <param name="fluxType">Type of the flux.</param>
    public SubscribeToFluxCommand(
      Guid identification,
      IUserConfig userConfig,
      FluxTypes fluxType)
      : base(identification, userConfig, CommandTypes.SubscribeToFlux, FluxTypes.General)
    {
      // The command itself always travels on FluxTypes.General. FluxType is only the flux the
      // caller asks to join.
      FluxType = fluxType;
    }

    /// <summary>
    /// Gets the type of the flux.
    /// </summary>
    /// <value>
    /// The type of the flux.
    /// </value>
    public FluxTypes FluxType
    {
      get;
    }

    /// <summary>
    /// Adds no rule of its own, so any FluxType is accepted, General included.
    /// </summary>
    public override void Check()
    {
      base.Check();
    }
  }
}
