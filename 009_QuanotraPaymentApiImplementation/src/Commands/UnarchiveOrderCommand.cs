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
  /// The unarchive order command.
  /// </summary>
  [CommandType(
    CommandTypes.UnarchiveOrder,
    FluxTypes.Messages,
    CommandCallbackTypes.Async)]
  sealed class UnarchiveOrderCommand : Command
  {
    /// <summary>
    /// Initializes a new instance of the <see cref="UnarchiveOrderCommand"/> class.
    /// </summary>
    /// <param name="identification">The identification.</param>
    /// <param name="userConfig">The user config.</param>
    /// <param name="orderId">The order identifier.</param>
    public UnarchiveOrderCommand(
      Guid identification,
      IUserConfig userConfig,
      Guid orderId)
      : base(identification, userConfig, CommandTypes.UnarchiveOrder, FluxTypes.Messages)
    {
      // This command runs on the Messages flux and is marked Async, the same pair as
      // ArchiveOrderCommand. The read commands use General and Synchronous instead.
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
      // Only the base rules apply. OrderId is not validated, so any Guid passes.
      base.Check();
    }
  }
}
