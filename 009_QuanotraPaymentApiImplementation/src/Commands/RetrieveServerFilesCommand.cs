using System;
using Quanotra.Payment.Api.Commands;
using Quanotra.Payment.Api.Responses;
using Quanotra.Payment.Base.Config;
using Quanotra.Payment.Base.Extensions;
using Quanotra.Payment.Base.Resources;
using Quanotra.Payment.Transmission.Login;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Quanotra.Payment.Api.Implementation.Commands
{
  /// <summary>
  /// The retrieve server file command.
  /// </summary>
  [CommandType(
    CommandTypes.RetrieveServerFiles,
    FluxTypes.General,
    CommandCallbackTypes.Synchronous)]
  sealed class RetrieveServerFilesCommand : Command
  {
    /// <summary>
    /// Initializes a new instance of the <see cref="RetrieveServerFilesCommand"/> class.
    /// </summary>
    /// <param name="identification">The identification.</param>
    /// <param name="userConfig">The user config.</param>
    /// <param name="session">The session.</param>
    /// <param name="filesType">Type of the files.</param>
    public RetrieveServerFilesCommand(
      Guid identification,
      IUserConfig userConfig,
      ILoginSession session,
      ServerFiles filesType,
      bool? archive,
      bool? noAck)
      : base(identification, userConfig, CommandTypes.RetrieveServerFiles, FluxTypes.General)
    {
      // Only Session is required. FilesType is a plain enum and becomes its default member when
      // omitted from JSON.
      this.Session = session;
      this.FilesType = filesType;
      // Archive and NoAck stay null when not given; no default is chosen here.
      this.Archive = archive;
      this.NoAck = noAck;
    }

    /// <summary>
    /// Gets the session.
    /// </summary>
    /// <value>
    /// The session.
    /// </value>
    public ILoginSession Session
    {
      get;
    }

    public ServerFiles FilesType
    {
      get;
    }

    public bool? Archive
    {
      get;
    }

    public bool? NoAck
    {
      get;
    }

    public override void Check()
    {
      base.Check();

      // A null session is refused. FilesType, Archive and NoAck are not tested.
      if (this.Session == null)
      {
        throw new ArgumentNullException("Session");
      }
    }
  }
}
