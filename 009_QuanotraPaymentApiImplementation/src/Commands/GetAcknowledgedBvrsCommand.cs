/*
 * Carries the paging values for a synchronous read of acknowledged BVRs on the general flux; every
 * value is optional.
 */
using System;
using Quanotra.Payment.Api.Commands;
using Quanotra.Payment.Api.Responses;
using Quanotra.Payment.Base.Config;
using Quanotra.Payment.Base.Extensions;
using Quanotra.Payment.Base.Resources;
using Quanotra.Payment.Base.Utils;
using Quanotra.Payment.Engine.Bvr;
using Quanotra.Payment.Model.Payment;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Quanotra.Payment.Api.Implementation.Commands
{
  [CommandType(
    CommandTypes.GetAcknowledgedBvrs,
    FluxTypes.General,
    CommandCallbackTypes.Synchronous)]
  sealed class GetAcknowledgedBvrsCommand : Command
  {
      /// <summary>
      /// The base receives the same command type and flux as the attribute above.
      /// </summary>
      public GetAcknowledgedBvrsCommand(
        Guid identification,
        IUserConfig userConfig,
        int? range,
        int? ignoredBvrsCount,
        int? totalBvrs)
        : base(identification, userConfig, CommandTypes.GetAcknowledgedBvrs, FluxTypes.General)
    {
      // All three values are stored unchanged, with no default put in for null.
      this.Range = range;
      this.IgnoredBvrsCount = ignoredBvrsCount;
      this.TotalBvrs = totalBvrs;
    }

    public int? Range
    {
      get;
    }

    public int? IgnoredBvrsCount
    {
      get;
    }

    public int? TotalBvrs
    {
      get;
    }

    /// <summary>
    /// Only the base checks run: a null or negative Range, IgnoredBvrsCount or TotalBvrs passes.
    /// </summary>
    public override void Check()
    {
      base.Check();
    }
  }
}
