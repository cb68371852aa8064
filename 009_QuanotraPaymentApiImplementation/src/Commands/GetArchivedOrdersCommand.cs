/*
 * Carries the optional paging values for a synchronous read of archived orders on the general
 * flux, with the same shape as the acknowledged-BVR query but counting orders.
 */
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
  /// The get archived orders command.
  /// </summary>
  [CommandType(
    CommandTypes.GetArchivedOrders,
    FluxTypes.General,
    CommandCallbackTypes.Synchronous)]
  sealed class GetArchivedOrdersCommand : Command
  {
    /// <summary>
    /// Initializes a new instance of the <see cref="GetArchivedOrdersCommand"/> class.
    /// </summary>
    /// <param name="identification">The identification.</param>
    /// <param name="userConfig">The user config.</param>
    public GetArchivedOrdersCommand(
      Guid identification,
      IUserConfig userConfig,
      int? range,
      int? ignoredOrdersCount,
      int? totalOrders)
      : base(identification, userConfig, CommandTypes.GetArchivedOrders, FluxTypes.General)
    {
      // Nulls are stored as null; this class puts in no default.
      this.Range = range;
      this.IgnoredOrdersCount = ignoredOrdersCount;
      this.TotalOrders = totalOrders;
    }

    public int? Range
    {
      get;
    }

    /// <summary>
    /// Nullable, so an omitted count stays distinct from zero.
    /// </summary>
    public int? IgnoredOrdersCount
    {
      get;
    }

    public int? TotalOrders
    {
      get;
    }

    /// <summary>
    /// Adds no checks of its own, so any mix of the three values passes, including negatives or a
    /// count above the total.
    /// </summary>
    public override void Check()
    {
      base.Check();
    }
  }
}
