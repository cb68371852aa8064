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
  /// The get order payments command.
  /// </summary>
  [CommandType(
    CommandTypes.GetOrderPayments,
    FluxTypes.General,
    CommandCallbackTypes.Synchronous)]
  sealed class GetOrderPaymentsCommand : Command
  {
    /// <summary>
    /// Initializes a new instance of the <see cref="GetOrderPaymentsCommand"/> class.
    /// </summary>
    /// <param name="identification">The identification.</param>
    /// <param name="userConfig">The user config.</param>
    /// <param name="orderId">The order identifier.</param>
    public GetOrderPaymentsCommand(
      Guid identification,
      IUserConfig userConfig,
      Guid orderId,
      int? range,
      bool? fromArchive)
      : base(identification, userConfig, CommandTypes.GetOrderPayments, FluxTypes.General)
    {
      // OrderId always has a value. Range and FromArchive stay null when omitted from JSON.
      this.OrderId = orderId;
      this.Range = range;
      this.FromArchive = fromArchive;
    }

    public Guid OrderId
    {
      get;
    }

    public int? Range
    {
      get;
    }

    public bool? FromArchive
    {
      get;
    }

    /// <summary>
    /// None of the three is tested here, so a negative Range or an unknown order passes Check.
    /// </summary>
    public override void Check()
    {
      base.Check();
    }
  }
}
