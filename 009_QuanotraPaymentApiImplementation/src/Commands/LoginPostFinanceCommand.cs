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
  /// The login command.
  /// </summary>
  [CommandType(
    CommandTypes.LoginPostFinance,
    FluxTypes.General,
    CommandCallbackTypes.Synchronous)]
  sealed class LoginPostFinanceCommand : Command
  {
    /// <summary>
    /// Initializes a new instance of the <see cref="LoginPostFinanceCommand"/> class.
    /// </summary>
    /// <param name="identification">The identification.</param>
    /// <param name="userConfig">The user config.</param>
    /// <param name="eFinanceNumber">The e finance number.</param>
    /// <param name="user">The user.</param>
    /// <param name="password">The password.</param>
    public LoginPostFinanceCommand(
      Guid identification,
      IUserConfig userConfig,
      string eFinanceNumber,
      string user,
      string password)
      : base(identification, userConfig, CommandTypes.LoginPostFinance, FluxTypes.General)
    {
      // The parameter names are the JSON keys Json.NET matches, case ignored, since these
      // properties have no setters.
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
    /// The credentials are not tested here, so null and empty values pass Check.
    /// </summary>
    public override void Check()
    {
      base.Check();
    }
  }
}
