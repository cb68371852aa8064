using System;
using System.Collections.Generic;
using Quanotra.Payment.Api.Commands;
using Quanotra.Payment.Api.Responses;
using Quanotra.Payment.Base.Config;
using Quanotra.Payment.Base.Extensions;
using Quanotra.Payment.Base.Resources;
using Quanotra.Payment.Model.Payment;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Quanotra.Payment.Api.Implementation.Commands
{
  /// <summary>
  /// The create payments command.
  /// </summary>
  [CommandType(
    CommandTypes.CreatePayments,
    FluxTypes.Messages,
    CommandCallbackTypes.Flux)]
  sealed class CreatePaymentsCommand : Command
  {
    /// <summary>
    /// Initializes a new instance of the <see cref="CreatePaymentsCommand" /> class.
    /// </summary>
    /// <param name="identification">The identification.</param>
    /// <param name="userConfig">The user config.</param>
    /// <param name="payments">The payments.</param>
    public CreatePaymentsCommand(
      Guid identification,
      IUserConfig userConfig,
      IEnumerable<IAtomicPayment> payments)
      : base(identification, userConfig, CommandTypes.CreatePayments, FluxTypes.Messages)
    {
      // The sequence is kept as passed, not copied. Unlike AddPaymentsCommand, no order id travels
      // with it.
      this.Payments = payments;
    }

    public IEnumerable<IAtomicPayment> Payments
    {
      get;
    }
    public override void Check()
    {
      base.Check();

      // Only null is refused. An empty sequence passes, and so do null elements inside it, since
      // Check never enumerates it.
      if (this.Payments == null)
      {
        throw new ArgumentNullException("Payments");
      }
    }
  }
}
