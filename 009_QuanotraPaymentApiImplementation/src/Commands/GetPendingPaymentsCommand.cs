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
  /// The get pending payments command.
  /// </summary>
  [CommandType(
    CommandTypes.GetPendingPayments,
    FluxTypes.General,
    CommandCallbackTypes.Synchronous)]
  sealed class GetPendingPaymentsCommand : Command
  {
    /// <summary>
    /// Initializes a new instance of the <see cref="GetPendingPaymentsCommand"/> class.
    /// </summary>
    /// <param name="identification">The identification.</param>
    /// <param name="userConfig">The user config.</param>
    public GetPendingPaymentsCommand(
      Guid identification,
      IUserConfig userConfig,
      int? range)
      : base(identification, userConfig, CommandTypes.GetPendingPayments, FluxTypes.General)
    {
      // Range stays null when omitted, and no bound is enforced, so zero and negative values pass
      // Check unchanged. The command is posted on General and marked Synchronous, like the other
      // reads.
      this.Range = range;
    }

    public int? Range
    {
      get;
    }

    public override void Check()
    {
      base.Check();
    }
  }
}
