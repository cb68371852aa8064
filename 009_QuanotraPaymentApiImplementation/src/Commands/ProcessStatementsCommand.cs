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
  /// The process statements command.
  /// </summary>
  [CommandType(
    CommandTypes.ProcessStatements,
    FluxTypes.General,
    CommandCallbackTypes.Synchronous)]
  sealed class ProcessStatementsCommand : Command
  {
    /// <summary>
    /// Initializes a new instance of the <see cref="ProcessStatementsCommand"/> class.
    /// </summary>
    /// <param name="identification">The identification.</param>
    /// <param name="userConfig">The user config.</param>
    /// <param name="files">The files.</param>
    public ProcessStatementsCommand(
      Guid identification,
      IUserConfig userConfig,
      IEnumerable<IFile> files)
      : base(identification, userConfig, CommandTypes.ProcessStatements, FluxTypes.General)
    {
      // Files is stored as passed. Check does not test it, so null and an empty sequence both
      // reach the handler.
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
    /// Only the base rules run. Unlike ProcessStatusReportsCommand, this command runs on the
    /// General flux.
    /// </summary>
    public override void Check()
    {
      base.Check();
    }
  }
}
