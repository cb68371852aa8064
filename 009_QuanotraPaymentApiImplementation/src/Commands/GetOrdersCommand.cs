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
  /// The get orders command.
  /// </summary>
  [CommandType(
    CommandTypes.GetOrders,
    FluxTypes.General,
    CommandCallbackTypes.Synchronous)]
  sealed class GetOrdersCommand : Command
  {
    /// <summary>
    /// Initializes a new instance of the <see cref="GetOrdersCommand"/> class.
    /// </summary>
    /// <param name="identification">The identification.</param>
    /// <param name="userConfig">The user config.</param>
    public GetOrdersCommand(
      Guid identification,
      IUserConfig userConfig,
      int? range)
      : base(identification, userConfig, CommandTypes.GetOrders, FluxTypes.General)
    {
      // Range is nullable, and a missing JSON key gives null. Check sets no bound, so zero and
      // negative values also reach the handler.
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
