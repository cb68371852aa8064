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
  /// The delete payments command.
  /// </summary>
  [CommandType(
    CommandTypes.DeletePayments,
    FluxTypes.Messages,
    CommandCallbackTypes.Flux)]
  sealed class DeletePaymentsCommand : Command
  {
    /// <summary>
    /// Initializes a new instance of the <see cref="DeletePaymentsCommand" /> class.
    /// </summary>
    /// <param name="identification">The identification.</param>
    /// <param name="userConfig">The user config.</param>
    /// <param name="paymentsIdentifications">The payments identifications.</param>
    public DeletePaymentsCommand(
      Guid identification,
      IUserConfig userConfig,
      IEnumerable<string> paymentsIdentifications)
      : base(identification, userConfig, CommandTypes.DeletePayments, FluxTypes.Messages)
    {
      // Carries no order id, unlike RemovePaymentsCommand, which takes ids together with an
      // OrderId.
      this.PaymentsIdentifications = paymentsIdentifications;
    }

    /// <summary>
    /// Gets the payments identifications.
    /// </summary>
    /// <value>
    /// The payments identifications.
    /// </value>
    public IEnumerable<string> PaymentsIdentifications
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

      // Only null is refused, so an empty list and duplicate ids both pass. The sequence is not
      // enumerated here.
      if (this.PaymentsIdentifications == null)
      {
        throw new ArgumentNullException("PaymentsIdentifications");
      }
    }
  }
}
