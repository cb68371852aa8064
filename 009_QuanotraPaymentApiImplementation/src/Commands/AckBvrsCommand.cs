using System;
using System.Collections.Generic;
using Quanotra.Payment.Api.Commands;
using Quanotra.Payment.Api.Responses;
using Quanotra.Payment.Base.Config;
using Quanotra.Payment.Base.Extensions;
using Quanotra.Payment.Base.Resources;
using Quanotra.Payment.Base.Utils;

namespace Quanotra.Payment.Api.Implementation.Commands
{
  /// <summary>
  /// The ack bvr command.
  /// </summary>
  [CommandType(
    CommandTypes.AckBvrs,
    FluxTypes.PaymentsReturnsBV,
    CommandCallbackTypes.Flux)]
  sealed class AckBvrsCommand : Command
  {
    /// <summary>
    /// Initializes a new instance of the <see cref="AckBvrsCommand"/> class.
    /// </summary>
    /// <param name="identification">The identification.</param>
    /// <param name="userConfig">The user config.</param>
    /// <param name="bvrsIds">The bvrs ids.</param>
    public AckBvrsCommand(
      Guid identification,
      IUserConfig userConfig,
      IEnumerable<string> bvrsIds)
      : base(identification, userConfig, CommandTypes.AckBvrs, FluxTypes.PaymentsReturnsBV)
    {
      // Mirror of UnackBvrsCommand, with the same flux, callback type and check, so keep the two
      // in step.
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

      // Null is refused, but empty sequences and duplicate ids pass. The sequence is not
      // enumerated here, so a lazy query does not run during Check.
      if (this.BvrsIds == null)
      {
        throw new ArgumentNullException("BvrsIds");
      }
    }
  }
}
