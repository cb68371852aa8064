using System;
using System.Collections.Generic;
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
  /// The add payments command.
  /// </summary>
  [CommandType(
    CommandTypes.AddPayments,
    FluxTypes.Messages,
    CommandCallbackTypes.Flux)]
  sealed class AddPaymentsCommand : Command
  {
    /// <summary>
    /// Initializes a new instance of the <see cref="AddPaymentsCommand" /> class.
    /// </summary>
    /// <param name="identification">The identification.</param>
    /// <param name="userConfig">The user config.</param>
    /// <param name="paymentsIdentifications">The payments identifications.</param>
    /// <param name="orderId">The order identifier.</param>
    public AddPaymentsCommand(
      Guid identification,
      IUserConfig userConfig,
      IEnumerable<string> paymentsIdentifications,
      Guid orderId)
      : base(identification, userConfig, CommandTypes.AddPayments, FluxTypes.Messages)
    {
      // Takes payment ids rather than payment objects, paired with OrderId. CreatePaymentsCommand
      // is the one that carries full IAtomicPayment values.
      this.PaymentsIdentifications = paymentsIdentifications;
      this.OrderId = orderId;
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

      // Only null is refused. An empty list and duplicate ids pass, and OrderId itself is not
      // tested.
      if (this.PaymentsIdentifications == null)
      {
        throw new ArgumentNullException("PaymentsIdentifications");
      }
    }
  }
}
