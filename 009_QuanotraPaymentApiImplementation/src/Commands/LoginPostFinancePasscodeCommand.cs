using System;
using Quanotra.Payment.Api.Commands;
using Quanotra.Payment.Api.Responses;
using Quanotra.Payment.Base.Config;
using Quanotra.Payment.Base.Extensions;
using Quanotra.Payment.Base.Resources;
using Quanotra.Payment.Base.Utils;
using Quanotra.Payment.Transmission.Login;
using Quanotra.Payment.Transmission.PostFinance;
using Newtonsoft.Json;

namespace Quanotra.Payment.Api.Implementation.Commands
{
  /// <summary>
  /// The login passcode command.
  /// </summary>
  [CommandType(
    CommandTypes.LoginPostFinancePasscode,
    FluxTypes.General,
    CommandCallbackTypes.Synchronous)]
  sealed class LoginPostFinancePasscodeCommand : Command
  {
    /// <summary>
    /// Initializes a new instance of the <see cref="LoginPostFinancePasscodeCommand" /> class.
    /// </summary>
    /// <param name="identification">The identification.</param>
    /// <param name="userConfig">The user config.</param>
    /// <param name="challenge">The challenge.</param>
    /// <param name="passcode">The passcode.</param>
    public LoginPostFinancePasscodeCommand(
      Guid identification,
      IUserConfig userConfig,
      IPostFinanceLoginChallenge challenge,
      string passcode)
      : base(identification, userConfig, CommandTypes.LoginPostFinancePasscode, FluxTypes.General)
    {
      // Both values are required: Check refuses a null challenge and a null or empty passcode.
      this.Challenge = challenge;
      this.Passcode = passcode;
    }

    /// <summary>
    /// Gets the challenge.
    /// </summary>
    /// <value>
    /// The challenge.
    /// </value>
    public IPostFinanceLoginChallenge Challenge
    {
      get;
    }

    public string Passcode
    {
      get;
    }

    public override void Check()
    {
      base.Check();

      // Challenge is tested first, so it is the one named when both are missing.
      if (this.Challenge == null)
      {
        throw new ArgumentNullException("Challenge");
      }

      // An empty passcode counts as missing and still raises ArgumentNullException. Whitespace is
      // neither trimmed nor refused.
      if (string.IsNullOrEmpty(this.Passcode))
      {
        throw new ArgumentNullException("Passcode");
      }
    }
  }
}
