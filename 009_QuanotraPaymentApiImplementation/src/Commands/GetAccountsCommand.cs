using System;
using Quanotra.Payment.Api.Commands;
using Quanotra.Payment.Api.Responses;
using Quanotra.Payment.Base.Config;
using Quanotra.Payment.Base.Extensions;
using Quanotra.Payment.Base.Resources;
using Quanotra.Payment.Base.Utils;
using Quanotra.Payment.Model.Payment;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Quanotra.Payment.Api.Implementation.Commands
{
  /// <summary>
  /// The get account command.
  /// </summary>
  [CommandType(
    CommandTypes.GetAccounts,
    FluxTypes.General,
    CommandCallbackTypes.Synchronous)]
  sealed class GetAccountsCommand : Command
  {
    /// <summary>
    /// Initializes a new instance of the <see cref="GetAccountsCommand"/> class.
    /// </summary>
    /// <param name="identification">The identification.</param>
    /// <param name="userConfig">The user configuration.</param>
    public GetAccountsCommand(
      Guid identification,
      IUserConfig userConfig,
      int? range)
      : base(identification, userConfig, CommandTypes.GetAccounts, FluxTypes.General)
    {
      // Range is optional, and null is kept. Check places no limit on it, so zero or negative
      // values reach the handler as given.
      this.Range = range;
    }

    public int? Range
    {
      get;
    }

    /// <summary>
    /// Only the base rules run.
    /// </summary>
    public override void Check()
    {
      base.Check();
    }
  }
}
