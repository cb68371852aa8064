using System;
using System.Collections.Generic;
using Quanotra.Payment.Api.Commands;
using Quanotra.Payment.Api.Responses;
using Quanotra.Payment.Base.Config;
using Quanotra.Payment.Base.Extensions;
using Quanotra.Payment.Base.Resources;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Quanotra.Payment.Api.Implementation.Commands
{
  /// <summary>
  /// The remove payments command.
  /// </summary>
  [CommandType(
    CommandTypes.RemovePayments,
    FluxTypes.Messages,
    CommandCallbackTypes.Flux)]
  sealed class RemovePaymentsCommand : Command
  {
    /// <summary>
    /// Initializes a new instance of the <see cref="RemovePaymentsCommand" /> class.
    /// </summary>
    /// <param name="identification">The identification.</param>
    /// <param name="userConfig">The user config.</param>
    /// <param name="paymentsIdentifications">The payments identifications.</param>
    public RemovePaymentsCommand(
      Guid identification,
      IUserConfig userConfig,
      IEnumerable<string> paymentsIdentifications,
      Guid orderId)
      : base(identification, userConfig, CommandTypes.RemovePayments, FluxTypes.Messages)
    {
      // The parameters come in the same order as in AddPaymentsCommand: ids, then orderId.
      // Json.NET matches them by name, so the order of keys in the JSON does not matter.
      this.OrderId = orderId;
      this.PaymentsIdentifications = paymentsIdentifications;
    }

    public IEnumerable<string> PaymentsIdentifications
    {
      get;
    }

    public Guid OrderId
    {
      get;
    }

    /// <summary>
    /// Checks the command.
    /// </summary>
    /// <exception cref="System.ArgumentNullException">PaymentsIdentifications</exception>
    public override void Check()
    {
      base.Check();

      // Only null is refused. An empty list passes, and ids that do not belong to the order are
      // not detected here.
      if (this.PaymentsIdentifications == null)
      {
        throw new ArgumentNullException("PaymentsIdentifications");
      }
    }
  }
}
