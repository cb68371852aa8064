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
  /// The process bvrs command.
  /// </summary>
  [CommandType(
    CommandTypes.ProcessBvrs,
    FluxTypes.PaymentsReturnsBV,
    CommandCallbackTypes.Flux)]
  sealed class ProcessBvrsCommand : Command
  {
    /// <summary>
    /// Initializes a new instance of the <see cref="ProcessBvrsCommand"/> class.
    /// </summary>
    /// <param name="identification">The identification.</param>
    /// <param name="userConfig">The user config.</param>
    /// <param name="files">The BVR files.</param>
    public ProcessBvrsCommand(
      System.Guid identification,
      IUserConfig userConfig,
      IEnumerable<IFile> files)
      : base(identification, userConfig, CommandTypes.ProcessBvrs, FluxTypes.PaymentsReturnsBV)
    {
      // Posted on PaymentsReturnsBV with the Flux callback, the same flux as AckBvrsCommand and
      // UnackBvrsCommand.
      this.Files = files;
    }

    /// <summary>
    /// Gets the files.
    /// </summary>
    /// <value>
    /// The files.
    /// </value>
    public IEnumerable<IFile> Files
    {
      get;
    }

    /// <summary>
    /// Files is not tested, so null and empty sequences pass Check.
    /// </summary>
    public override void Check()
    {
      base.Check();
    }
  }
}
