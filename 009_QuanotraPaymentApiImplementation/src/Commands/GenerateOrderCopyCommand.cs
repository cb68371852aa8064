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
  /// The generate order copy command.
  /// </summary>
  [CommandType(
    CommandTypes.GenerateOrderCopy,
    FluxTypes.General,
    CommandCallbackTypes.Synchronous)]
  sealed class GenerateOrderCopyCommand : Command
  {
    /// <summary>
    /// Initializes a new instance of the <see cref="GenerateOrderCopyCommand"/> class.
    /// </summary>
    /// <param name="identification">The identification.</param>
    /// <param name="userConfig">The user config.</param>
    /// <param name="orderId">The order identifier.</param>
    public GenerateOrderCopyCommand(
      Guid identification,
      IUserConfig userConfig,
      Guid orderId,
      bool? fromArchive)
      : base(identification, userConfig, CommandTypes.GenerateOrderCopy, FluxTypes.General)
    {
      // The class name is the CommandTypes name plus "Command". CommandConverter finds the class
      // by that pattern, so renaming either one breaks JSON reads.
      this.OrderId = orderId;
      this.FromArchive = fromArchive;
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
    /// Nullable so that a JSON body can omit it; null is stored as is and is not turned into false
    /// here.
    /// </summary>
    public bool? FromArchive
    {
      get;
    }

    /// <summary>
    /// OrderId is not verified here; only the base rules run.
    /// </summary>
    public override void Check()
    {
      base.Check();
    }
  }
}
