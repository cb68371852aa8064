/*
 * Event of type AccountsInfo that carries a sequence of account information. Its identification
 * and type come from the Event base class.
 */
using System.Collections.Generic;
using Quanotra.Payment.Api.Responses;
using Quanotra.Payment.Api.Responses.Types;
using Quanotra.Payment.Model.Account;

namespace Quanotra.Payment.Api.Implementation.Responses
{
    internal sealed class AccountsInfoEvent : Event
    {
        public AccountsInfoEvent(IEnumerable<IAccountInfo> accounts) : base(EventTypes.AccountsInfo)
        {
            this.Accounts = accounts;
        }

        public IEnumerable<IAccountInfo> Accounts { get; }
    }
}
