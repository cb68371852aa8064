using System;
using System.Collections.Generic;
using System.Linq;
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
  /// The get status reports command.
  /// </summary>
  [CommandType(
    CommandTypes.GetStatusReports,
    FluxTypes.General,
    CommandCallbackTypes.Synchronous)]
  sealed class GetStatusReportsCommand : Command
  {
    /// <summary>
    /// Initializes a new instance of the <see cref="GetStatusReportsCommand" /> class.
    /// </summary>
    /// <param name="identification">The identification.</param>
    /// <param name="userConfig">The user config.</param>
    /// <param name="fromArchive">Whether the status reports come from the archive.</param>
    /// <param name="orderId">The order identifier.</param>
    /// <param name="paymentsIds">The payments ids.</param>
    public GetStatusReportsCommand(
      Guid identification,
      IUserConfig userConfig,
      bool? fromArchive,
      Guid orderId,
      IEnumerable<string> paymentsIds,
      int? range)
      : base(identification, userConfig, CommandTypes.GetStatusReports, FluxTypes.General)
    {
      // Constructor parameter names must match the JSON keys, case ignored, because Json.NET can
      // fill these get-only properties only through this constructor.
      this.FromArchive = fromArchive;
      this.OrderId = orderId;
      // Stored as given, so a lazy sequence is enumerated only when the handler reads it.
      this.PaymentsIds = paymentsIds;
      this.Range = range;
    }

    public IEnumerable<string> PaymentsIds
    {
      get;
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
    /// Checks the command.
    /// </summary>
    /// <exception cref="System.ArgumentNullException">PaymentsIds</exception>
    public override void Check()
    {
      base.Check();

      // Only PaymentsIds is tested. An empty list passes, and OrderId, FromArchive and Range are
      // not checked at all.
      if (this.PaymentsIds == null)
      {
        throw new ArgumentNullException("PaymentsIds");
      }
    }
  }
}
