using System;
using System.Collections.Generic;
using Quanotra.Payment.Api.Commands;
using Quanotra.Payment.Api.Responses;
using Quanotra.Payment.Base.Config;
using Quanotra.Payment.Base.Extensions;
using Quanotra.Payment.Base.Resources;
using Quanotra.Payment.Model.Account;

namespace Quanotra.Payment.Api.Implementation.Commands
{
  /// <summary>
  /// The add accounts command.
  /// </summary>
  [CommandType(
    CommandTypes.AddAccounts,
    FluxTypes.General,
    CommandCallbackTypes.Flux)]
  sealed class AddAccountsCommand : Command
  {
    /// <summary>
    /// Initializes a new instance of the <see cref="AddAccountsCommand"/> class.
    /// </summary>
    /// <param name="identification">The identification.</param>
    /// <param name="userConfig">The user config.</param>
    /// <param name="accounts">The accounts.</param>
    public AddAccountsCommand(
      Guid identification,
      IUserConfig userConfig,
      IEnumerable<IAccountInfo> accounts)
      : base(identification, userConfig, CommandTypes.AddAccounts, FluxTypes.General)
    {
      // The sequence is kept as passed, not copied, so a lazy query runs only when the handler
      // enumerates it. Json.NET can set this get-only property only through the constructor,
      // matching the parameter name to the JSON key with case ignored.
      Accounts = accounts;
    }


    /// <summary>
    /// Gets the accounts.
    /// </summary>
    /// <value>
    /// The accounts.
    /// </value>
    public IEnumerable<IAccountInfo> Accounts
    {
      get;
    }

    /// <summary>
    /// Checks the command.
    /// </summary>
    /// <exception cref="System.ArgumentNullException">Accounts</exception>
    public override void Check()
    {
      // Base rules run first, so their errors come before the null test below.
      base.Check();

      // Only null is refused; an empty sequence passes.
      if (this.Accounts == null)
      {
        throw new ArgumentNullException("Accounts");
      }
    }
  }
}
