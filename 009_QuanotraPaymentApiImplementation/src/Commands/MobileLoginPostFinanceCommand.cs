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
  /// The mobile login command.
  /// </summary>
  [CommandType(
    CommandTypes.MobileLoginPostFinance,
    FluxTypes.General,
    CommandCallbackTypes.Synchronous)]
  sealed class MobileLoginPostFinanceCommand : Command
  {
    /// <summary>
    /// Initializes a new instance of the <see cref="MobileLoginPostFinanceCommand"/> class.
    /// </summary>
    /// <param name="identification">The identification.</param>
    /// <param name="userConfig">The user config.</param>
    /// <param name="eFinanceNumber">The e finance number.</param>
    /// <param name="user">The user.</param>
    /// <param name="password">The password.</param>
    public MobileLoginPostFinanceCommand(
      Guid identification,
      IUserConfig userConfig,
      string eFinanceNumber,
      string user,
      string password)
      : base(identification, userConfig, CommandTypes.MobileLoginPostFinance, FluxTypes.General)
    {
      // Takes the same parameters as LoginPostFinanceCommand. The two differ only in class name
      // and CommandTypes value.
      this.EFinanceNumber = eFinanceNumber;
      this.User = user;
      this.Password = password;
    }

    public string EFinanceNumber
    {
      get;
    }

    public string User
    {
      get;
    }

    public string Password
    {
      get;
    }

    /// <summary>
    /// Only the base rules run, so a null or empty number, user or password is not rejected here.
    /// The passcode step, by contrast, refuses an empty passcode.
    /// </summary>
    public override void Check()
    {
      base.Check();
    }
  }
}
