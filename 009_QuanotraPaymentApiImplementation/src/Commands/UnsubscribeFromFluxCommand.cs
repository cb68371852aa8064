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
  /// The unsubscribe from flux command.
  /// </summary>
  [CommandType(
    CommandTypes.UnsubscribeFromFlux,
    FluxTypes.General,
    CommandCallbackTypes.Flux)]
  sealed class UnsubscribeFromFluxCommand : Command
  {
    /// <summary>
    /// Initializes a new instance of the <see cref="UnsubscribeFromFluxCommand"/> class.
    /// </summary>
    /// <param name="identification">The identification.</param>
    /// <param name="userConfig">The user configuration.</param>
    /// <param name="fluxType">Type of the flux.</param>
    public UnsubscribeFromFluxCommand(
      Guid identification,
      IUserConfig userConfig,
      FluxTypes fluxType)
      : base(identification, userConfig, CommandTypes.UnsubscribeFromFlux, FluxTypes.General)
    {
      // The command always travels on FluxTypes.General. FluxType names the flux to leave.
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
    /// Nothing is checked beyond base, so any FluxType passes, even one that was never subscribed.
    /// </summary>
    public override void Check()
    {
      base.Check();
    }
  }
}
