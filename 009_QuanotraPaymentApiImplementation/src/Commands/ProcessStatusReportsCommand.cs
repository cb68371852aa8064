using System;
using System.Collections.Generic;
using Quanotra.Payment.Api.Commands;
using Quanotra.Payment.Api.Responses;
using Quanotra.Payment.Base.Config;
using Quanotra.Payment.Base.Extensions;
using Quanotra.Payment.Base.Resources;
using Quanotra.Payment.Base.Utils;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Quanotra.Payment.Api.Implementation.Commands
{
  /// <summary>
  /// The process status reports command.
  /// </summary>
  [CommandType(
    CommandTypes.ProcessStatusReports,
    FluxTypes.Messages,
    CommandCallbackTypes.Synchronous)]
  sealed class ProcessStatusReportsCommand : Command
  {
    /// <summary>
    /// Initializes a new instance of the <see cref="ProcessStatusReportsCommand" /> class.
    /// </summary>
    /// <param name="identification">The identification.</param>
    /// <param name="userConfig">The user config.</param>
    /// <param name="files">The files.</param>
    public ProcessStatusReportsCommand(
      Guid identification,
      IUserConfig userConfig,
      IEnumerable<IFile> files)
      : base(identification, userConfig, CommandTypes.ProcessStatusReports, FluxTypes.Messages)
    {
      // Runs on the Messages flux but with the Synchronous callback. ProcessNotificationsCommand
      // uses the same flux with the Flux callback.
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
    /// Files is not null-tested, unlike the id lists in the order commands.
    /// </summary>
    public override void Check()
    {
      base.Check();
    }
  }
}
