using System;
using Quanotra.Payment.Api.Commands;
using Quanotra.Payment.Api.Responses;
using Quanotra.Payment.Base.Config;
using Quanotra.Payment.Base.Extensions;
using Quanotra.Payment.Base.Resources;
using Quanotra.Payment.Model.Payment;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Quanotra.Payment.Api.Implementation.Commands
{
  /// <summary>
  /// The modify order info command.
  /// </summary>
  [CommandType(
    CommandTypes.ModifyOrderInfo,
    FluxTypes.Messages,
    CommandCallbackTypes.Flux)]
  sealed class ModifyOrderInfoCommand : Command
  {
    /// <summary>
    /// Initializes a new instance of the <see cref="ModifyOrderInfoCommand" /> class.
    /// </summary>
    /// <param name="identification">The identification.</param>
    /// <param name="userConfig">The user config.</param>
    /// <param name="orderId">The order identifier.</param>
    /// <param name="title">The title.</param>
    /// <param name="text">The text.</param>
    /// <param name="isSalary">if set to <c>true</c> [is salary].</param>
    /// <param name="batchBooking">if set to <c>true</c> [batch booking].</param>
    /// <param name="adviceMode">The advice mode.</param>
    public ModifyOrderInfoCommand(
      Guid identification,
      IUserConfig userConfig,
      Guid orderId,
      string title,
      string text,
      bool isSalary,
      bool batchBooking,
      AdviceModes adviceMode)
      : base(identification, userConfig, CommandTypes.ModifyOrderInfo, FluxTypes.Messages)
    {
      // There is no DebtorIban parameter, so the debtor account cannot be changed through this
      // command.
      this.OrderId = orderId;
      this.Title = title;
      this.Text = text;
      // Unlike in CreateOrderCommand, IsSalary, BatchBooking and AdviceMode are all non-nullable.
      // A JSON body that omits one gets false or the enum's default, so a caller cannot leave a
      // value unspecified.
      this.IsSalary = isSalary;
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

    public bool BatchBooking
    {
      get;
    }

    public AdviceModes AdviceMode
    {
      get;
    }

    /// <summary>
    /// Checks the command.
    /// </summary>
    /// <exception cref="System.ArgumentNullException">
    /// Title
    /// or
    /// Text
    /// </exception>
    public override void Check()
    {
      base.Check();

      // Null tests only, so empty Title or Text values pass. Title is tested first, so it is the
      // one named when both are null.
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
