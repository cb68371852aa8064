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
  /// The set order transmission state command.
  /// </summary>
  [CommandType(
    CommandTypes.SetOrderTransmissionState,
    FluxTypes.General,
    CommandCallbackTypes.Flux)]
  sealed class SetOrderTransmissionStateCommand : Command
  {
    /// <summary>
    /// Initializes a new instance of the <see cref="SetOrderTransmissionStateCommand"/> class.
    /// </summary>
    /// <param name="identification">The identification.</param>
    /// <param name="userConfig">The user config.</param>
    /// <param name="orderId">The order identifier.</param>
    /// <param name="transmissionState">State of the transmission.</param>
    public SetOrderTransmissionStateCommand(
      Guid identification,
      IUserConfig userConfig,
      Guid orderId,
      TransmissionStates transmissionState)
      : base(identification, userConfig, CommandTypes.SetOrderTransmissionState, FluxTypes.General)
    {
      // This command changes an order, yet it is posted on the General flux. The other order
      // changes here use Messages.
      this.OrderId = orderId;
      // Not nullable, so if omitted from JSON it becomes the enum's default member.
      this.TransmissionState = transmissionState;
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

    public TransmissionStates TransmissionState
    {
      get;
    }

    /// <summary>
    /// No state-transition rule is enforced here; any TransmissionStates value is accepted for any
    /// order.
    /// </summary>
    public override void Check()
    {
      base.Check();
    }
  }
}
