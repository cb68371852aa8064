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
  /// The transmit command.
  /// </summary>
  [CommandType(
    CommandTypes.Transmit,
    FluxTypes.General,
    CommandCallbackTypes.Async)]
  sealed class TransmitCommand : Command
  {
    /// <summary>
    /// Initializes a new instance of the <see cref="TransmitCommand"/> class.
    /// </summary>
    /// <param name="identification">The identification.</param>
    /// <param name="userConfig">The user config.</param>
    /// <param name="session">The session.</param>
    public TransmitCommand(
      Guid identification,
      IUserConfig userConfig,
      ILoginSession session)
      : base(identification, userConfig, CommandTypes.Transmit, FluxTypes.General)
    {
      // The only command here marked Async on the General flux. The session is required.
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

      // A null session is refused; whether it is still logged in is not tested here.
      if (this.Session == null)
      {
        throw new ArgumentNullException("Session");
      }
    }
  }
}
