using System;
using Quanotra.Payment.Api.Commands;
using Quanotra.Payment.Api.Responses;
using Quanotra.Payment.Base.Config;
using Quanotra.Payment.Base.Extensions;
using Quanotra.Payment.Transmission.Login;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Quanotra.Payment.Api.Implementation.Commands
{
  /// <summary>
  /// The logout command.
  /// </summary>
  [CommandType(
    CommandTypes.Logout,
    FluxTypes.General,
    CommandCallbackTypes.Synchronous)]
  sealed class LogoutCommand : Command
  {
    /// <summary>
    /// Initializes a new instance of the <see cref="LogoutCommand"/> class.
    /// </summary>
    /// <param name="identification">The identification.</param>
    /// <param name="userConfig">The user config.</param>
    /// <param name="session">The session.</param>
    public LogoutCommand(
      Guid identification,
      IUserConfig userConfig,
      ILoginSession session)
      : base(identification, userConfig, CommandTypes.Logout, FluxTypes.General)
    {
      // Stored as passed. Check refuses a null session, the same rule TransmitCommand and
      // RetrieveServerFilesCommand apply.
      this.Session = session;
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

    public override void Check()
    {
      base.Check();

      // Tests for null only; the session's state is not inspected here.
      if (this.Session == null)
      {
        throw new ArgumentNullException("Session");
      }
    }
  }
}
