using Quanotra.Payment.Api.Commands;
using Quanotra.Payment.Api.Responses;
using Quanotra.Payment.Base.Config;
using Quanotra.Payment.Base.Extensions;
using Quanotra.Payment.Base.Utils;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;

namespace Quanotra.Payment.Api.Implementation.Commands
{
  /// <summary>
  /// The add files to tff command.
  /// </summary>
  [CommandType(
    CommandTypes.AddFilesToTff,
    FluxTypes.General,
    CommandCallbackTypes.Flux)]
  sealed class AddFilesToTffCommand : Command
  {
    /// <summary>
    /// Initializes a new instance of the <see cref="AddFilesToTffCommand" /> class.
    /// </summary>
    /// <param name="identification">The identification.</param>
    /// <param name="userConfig">The user config.</param>
    /// <param name="files">The files.</param>
    public AddFilesToTffCommand(
      System.Guid identification,
      IUserConfig userConfig,
      IEnumerable<IFile> files)
      : base(identification, userConfig, CommandTypes.AddFilesToTff, FluxTypes.General)
    {
      // Runs on the General flux with the Flux callback. Files is kept as passed.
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
    /// Files is not tested, so null and an empty sequence pass Check.
    /// </summary>
    public override void Check()
    {
      base.Check();
    }
  }
}
