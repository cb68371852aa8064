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
  /// The abort order command.
  /// </summary>
  [CommandType(
    CommandTypes.AbortOrder,
    FluxTypes.Messages,
    CommandCallbackTypes.Flux)]
  sealed class AbortOrderCommand : Command
  {
    /// <summary>
    /// Initializes a new instance of the <see cref="AbortOrderCommand" /> class.
    /// </summary>
    /// <param name="identification">The identification.</param>
    /// <param name="userConfig">The user config.</param>
    /// <param name="orderId">The order identifier.</param>
    public AbortOrderCommand(
      Guid identification,
      IUserConfig userConfig,
      Guid orderId)
      : base(identification, userConfig, CommandTypes.AbortOrder, FluxTypes.Messages)
    {
      // Messages flux with the Flux callback, like CommitOrderCommand. Only an order id is
      // carried.
      this.OrderId = orderId;
    }

    /// <summary>
    /// Gets the order identifier.
    /// </summary>
    /// <value>
    /// The order identifier.
    /// </value>
    public Guid OrderId
    {
      get;
    }

    /// <summary>
    /// OrderId is not tested; only the base rules run.
    /// </summary>
    public override void Check()
    {
      base.Check();
    }
  }
}
