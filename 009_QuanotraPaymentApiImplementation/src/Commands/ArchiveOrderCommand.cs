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
  /// The archive order command.
  /// </summary>
  [CommandType(
    CommandTypes.ArchiveOrder,
    FluxTypes.Messages,
    CommandCallbackTypes.Async)]
  sealed class ArchiveOrderCommand : Command
  {
    /// <summary>
    /// Initializes a new instance of the <see cref="ArchiveOrderCommand"/> class.
    /// </summary>
    /// <param name="identification">The identification.</param>
    /// <param name="userConfig">The user config.</param>
    /// <param name="orderId">The order identifier.</param>
    public ArchiveOrderCommand(
      Guid identification,
      IUserConfig userConfig,
      Guid orderId)
      : base(identification, userConfig, CommandTypes.ArchiveOrder, FluxTypes.Messages)
    {
      // Messages flux with the Async callback, matching UnarchiveOrderCommand. CommitOrderCommand
      // uses the same flux but the Flux callback instead.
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
    /// Checks the command.
    /// </summary>
    public override void Check()
    {
      // OrderId is not validated; only the base rules apply.
      base.Check();
    }
  }
}
