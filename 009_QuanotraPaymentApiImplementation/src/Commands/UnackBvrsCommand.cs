using System;
using System.Collections.Generic;
using Quanotra.Payment.Api.Commands;
using Quanotra.Payment.Api.Responses;
using Quanotra.Payment.Base.Config;
using Quanotra.Payment.Base.Extensions;
using Quanotra.Payment.Base.Resources;

namespace Quanotra.Payment.Api.Implementation.Commands
{
  /// <summary>
  /// The unack bvr command.
  /// </summary>
  [CommandType(
    CommandTypes.UnackBvrs,
    FluxTypes.PaymentsReturnsBV,
    CommandCallbackTypes.Flux)]
  sealed class UnackBvrsCommand : Command
  {
    /// <summary>
    /// Initializes a new instance of the <see cref="UnackBvrsCommand"/> class.
    /// </summary>
    /// <param name="identification">The identification.</param>
    /// <param name="userConfig">The user config.</param>
    /// <param name="bvrsIds">The bvrs ids.</param>
    public UnackBvrsCommand(
      Guid identification,
      IUserConfig userConfig,
      IEnumerable<string> bvrsIds)
      : base(identification, userConfig, CommandTypes.UnackBvrs, FluxTypes.PaymentsReturnsBV)
    {
      // Runs on the PaymentsReturnsBV flux, like AckBvrsCommand and ProcessBvrsCommand. The BVR
      // reads run on General instead.
      this.BvrsIds = bvrsIds;
    }

    /// <summary>
    /// Gets the bvrs ids.
    /// </summary>
    /// <value>
    /// The bvrs ids.
    /// </value>
    public IEnumerable<string> BvrsIds
    {
      get;
    }


    /// <summary>
    /// Checks the command.
    /// </summary>
    /// <exception cref="System.ArgumentNullException">BvrsIds</exception>
    public override void Check()
    {
      base.Check();

      // Only null is refused. An empty list or duplicate ids reach the handler unchanged.
      if (this.BvrsIds == null)
      {
        throw new ArgumentNullException("BvrsIds");
      }
    }
  }
}
