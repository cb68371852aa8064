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
  /// The commit order command.
  /// </summary>
  [CommandType(
    CommandTypes.CommitOrder,
    FluxTypes.Messages,
    CommandCallbackTypes.Flux)]
  sealed class CommitOrderCommand : Command
  {
    /// <summary>
    /// Initializes a new instance of the <see cref="CommitOrderCommand" /> class.
    /// </summary>
    /// <param name="identification">The identification.</param>
    /// <param name="userConfig">The user config.</param>
    /// <param name="orderId">The order identifier.</param>
    public CommitOrderCommand(
      Guid identification,
      IUserConfig userConfig,
      Guid orderId)
      : base(identification, userConfig, CommandTypes.CommitOrder, FluxTypes.Messages)
    {
      // CommandConverter builds the class name from the JSON "Type" value, so "CommitOrder"
      // resolves to CommitOrderCommand. The two names must stay aligned.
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
    /// Only the base rules run; OrderId is not tested.
    /// </summary>
    public override void Check()
    {
      base.Check();
    }
  }
}
