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
  /// The generate order command.
  /// </summary>
  [CommandType(
    CommandTypes.GenerateOrder,
    FluxTypes.General,
    CommandCallbackTypes.Synchronous)]
  sealed class GenerateOrderCommand : Command
  {
    /// <summary>
    /// Initializes a new instance of the <see cref="GenerateOrderCommand" /> class.
    /// </summary>
    /// <param name="identification">The identification.</param>
    /// <param name="userConfig">The user config.</param>
    /// <param name="orderId">The order identifier.</param>
    public GenerateOrderCommand(
      Guid identification,
      IUserConfig userConfig,
      Guid orderId)
      : base(identification, userConfig, CommandTypes.GenerateOrder, FluxTypes.General)
    {
      // Same shape as GenerateOrderCopyCommand but without FromArchive. Both run on General and
      // are marked Synchronous.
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
