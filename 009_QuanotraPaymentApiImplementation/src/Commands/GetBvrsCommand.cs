/*
 * Carries a BVR status filter and an optional range for a synchronous read on the general flux;
 * only the base checks validate it.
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
  /// <summary>
  /// The get bvrs command.
  /// </summary>
  [CommandType(
    CommandTypes.GetBvrs,
    FluxTypes.General,
    CommandCallbackTypes.Synchronous)]
  sealed class GetBvrsCommand : Command
  {
    /// <summary>
    /// Initializes a new instance of the <see cref="GetBvrsCommand" /> class.
    /// </summary>
    /// <param name="identification">The identification.</param>
    /// <param name="userConfig">The user configuration.</param>
    public GetBvrsCommand(
      Guid identification,
      IUserConfig userConfig,
      BvrStatuses bvrsStatus,
      int? range)
      : base(identification, userConfig, CommandTypes.GetBvrs, FluxTypes.General)
    {
      this.BvrsStatus = bvrsStatus;
      this.Range = range;
    }

    /// <summary>
    /// Not nullable, unlike Range, so the command always carries a status value.
    /// </summary>
    public BvrStatuses BvrsStatus
    {
      get;
    }

    /// <summary>
    /// Null is kept as null; no default range is applied here.
    /// </summary>
    public int? Range
    {
      get;
    }

    /// <summary>
    /// The status is not checked: any BvrStatuses value, including one cast from an undefined
    /// integer, passes.
    /// </summary>
    public override void Check()
    {
      base.Check();
    }
  }
}
