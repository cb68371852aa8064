using System;
using Quanotra.Payment.Api.Commands;
using Quanotra.Payment.Api.Responses;
using Quanotra.Payment.Base.Config;
using Quanotra.Payment.Base.Extensions;
using Quanotra.Payment.Base.Resources;
using Quanotra.Payment.Transmission.PostFinance;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Quanotra.Payment.Api.Implementation.Commands
{
  /// <summary>
  /// The mobile session command.
  /// </summary>
  [CommandType(
    CommandTypes.MobileSessionPostFinance,
    FluxTypes.General,
    CommandCallbackTypes.Synchronous)]
  sealed class MobileSessionPostFinanceCommand : Command
  {
    /// <summary>
    /// Initializes a new instance of the <see cref="MobileSessionPostFinanceCommand" /> class.
    /// </summary>
    /// <param name="identification">The identification.</param>
    /// <param name="userConfig">The user configuratio,.</param>
    /// <param name="session">The session.</param>
    public MobileSessionPostFinanceCommand(
      Guid identification,
      IUserConfig userConfig,
      IPostFinanceMobileSession session)
      : base(identification, userConfig, CommandTypes.MobileSessionPostFinance, FluxTypes.General)
    {
      // CommandConverter looks up the class name MobileSessionPostFinanceCommand, not the file
      // name. That class name must stay equal to the CommandTypes name plus "Command".
      this.Session = session;
    }

    /// <summary>
    /// Gets the session.
    /// </summary>
    /// <value>
    /// The session.
    /// </value>
    public IPostFinanceMobileSession Session
    {
      get;
    }

    public override void Check()
    {
      base.Check();

      // A null session is refused, but its contents are not inspected.
      if (this.Session == null)
      {
        throw new ArgumentNullException("Session");
      }
    }
  }
}
