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
  /// The process notifications command.
  /// </summary>
  [CommandType(
    CommandTypes.ProcessNotifications,
    FluxTypes.Messages,
    CommandCallbackTypes.Flux)]
  sealed class ProcessNotificationsCommand : Command
  {
    /// <summary>
    /// Initializes a new instance of the <see cref="ProcessNotificationsCommand" /> class.
    /// </summary>
    /// <param name="identification">The identification.</param>
    /// <param name="userConfig">The user config.</param>
    /// <param name="files">The files.</param>
    public ProcessNotificationsCommand(
      System.Guid identification,
      IUserConfig userConfig,
      IEnumerable<IFile> files)
      : base(identification, userConfig, CommandTypes.ProcessNotifications, FluxTypes.Messages)
    {
      // Messages flux with the Flux callback. Files is stored as passed and not tested, so null
      // and empty values reach the handler.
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
    /// Only the base rules run.
    /// </summary>
    public override void Check()
    {
      base.Check();
    }
  }
}
