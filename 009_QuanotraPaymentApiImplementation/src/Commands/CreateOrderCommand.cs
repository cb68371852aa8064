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
  /// The create empty order command.
  /// </summary>
  [CommandType(
    CommandTypes.CreateOrder,
    FluxTypes.Messages,
    CommandCallbackTypes.Flux)]
  sealed class CreateOrderCommand : Command
  {
    /// <summary>
    /// Initializes a new instance of the <see cref="CreateOrderCommand" /> class.
    /// </summary>
    /// <param name="identification">The identification.</param>
    /// <param name="userConfig">The user config.</param>
    /// <param name="orderId">The order identifier.</param>
    /// <param name="debtorIban">The debtor iban.</param>
    /// <param name="title">The title.</param>
    /// <param name="text">The text.</param>
    /// <param name="isSalary">if set to <c>true</c> [is salary].</param>
    /// <param name="batchBooking">if set to <c>true</c> [batch booking].</param>
    /// <param name="adviceMode">The advice mode.</param>
    public CreateOrderCommand(
      Guid identification,
      IUserConfig userConfig,
      Guid orderId,
      string debtorIban,
      string title,
      string text,
      bool isSalary,
      bool? batchBooking,
      AdviceModes? adviceMode)
      : base(identification, userConfig, CommandTypes.CreateOrder, FluxTypes.Messages)
    {
      // The caller supplies OrderId. It is not tested here for duplicates or for any particular
      // value.
      this.OrderId = orderId;
      this.DebtorIban = debtorIban;
      this.Title = title;
      this.Text = text;
      this.IsSalary = isSalary;
      // BatchBooking and AdviceMode are nullable so they can be left out, and null is stored as
      // is. ModifyOrderInfoCommand instead requires both values. IsSalary stays a plain bool and
      // becomes false when absent from JSON.
      this.BatchBooking = batchBooking;
      this.AdviceMode = adviceMode;
    }

    /// <summary>
    /// Gets the order identifier.
    /// </summary>
    /// <value>
    /// The order identifier.
    /// </value>
    public Guid OrderId
    {
      get;
    }

    public string DebtorIban
    {
      get;
    }

    public string Title
    {
      get;
    }

    public string Text
    {
      get;
    }

    public bool IsSalary
    {
      get;
    }

    public bool? BatchBooking
    {
      get;
    }

    public AdviceModes? AdviceMode
    {
      get;
    }

    /// <summary>
    /// Checks the command.
    /// </summary>
    /// <exception cref="System.ArgumentNullException">
    /// DebtorIban
    /// or
    /// Title
    /// or
    /// Text
    /// </exception>
    public override void Check()
    {
      base.Check();

      // The null tests run in parameter order: DebtorIban, Title, Text. Empty strings pass, and
      // DebtorIban is not checked for IBAN form.
      if (this.DebtorIban == null)
      {
        throw new ArgumentNullException("DebtorIban");
      }

      if (this.Title == null)
      {
        throw new ArgumentNullException("Title");
      }

      if (this.Text == null)
      {
        throw new ArgumentNullException("Text");
      }
    }
  }
}
