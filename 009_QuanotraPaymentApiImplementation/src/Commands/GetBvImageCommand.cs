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
  /// The get bv image command.
  /// </summary>
  [CommandType(
    CommandTypes.GetBvImage,
    FluxTypes.General,
    CommandCallbackTypes.Synchronous)]
  sealed class GetBvImageCommand : Command
  {
    /// <summary>
    /// Initializes a new instance of the <see cref="GetBvImageCommand"/> class.
    /// </summary>
    /// <param name="identification">The identification.</param>
    /// <param name="userConfig">The user config.</param>
    /// <param name="bvId">The bv identifier.</param>
    public GetBvImageCommand(
      Guid identification,
      IUserConfig userConfig,
      string bvId)
      : base(identification, userConfig, CommandTypes.GetBvImage, FluxTypes.General)
    {
      // Stored as given; Check below is the only place that tests it.
      this.BvId = bvId;
    }

    public string BvId
    {
      get;
    }

    public override void Check()
    {
      base.Check();

      // Empty is refused as well as null, and both raise ArgumentNullException. Whitespace-only
      // ids still pass.
      if (string.IsNullOrEmpty(this.BvId))
      {
        throw new ArgumentNullException("BvId");
      }
    }
  }
}
