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
  /// The import dta order command.
  /// </summary>
  [CommandType(
    CommandTypes.ImportDtaOrder,
    FluxTypes.Messages,
    CommandCallbackTypes.Flux)]
  sealed class ImportDtaOrderCommand : Command
  {
    /// <summary>
    /// Initializes a new instance of the <see cref="ImportDtaOrderCommand" /> class.
    /// </summary>
    /// <param name="identification">The identification.</param>
    /// <param name="userConfig">The user config.</param>
    /// <param name="orderId">The order identifier.</param>
    /// <param name="debtorIban">The debtor iban.</param>
    /// <param name="title">The title.</param>
    /// <param name="text">The text.</param>
    /// <param name="isSalary">if set to <c>true</c> [is salary].</param>
    /// <param name="dtaFile">The dta file.</param>
    public ImportDtaOrderCommand(
      Guid identification,
      IUserConfig userConfig,
      Guid orderId,
      string debtorIban,
      string title,
      string text,
      bool isSalary,
      IFile dtaFile)
      : base(identification, userConfig, CommandTypes.ImportDtaOrder, FluxTypes.Messages)
    {
      // There is no batch booking or advice mode here, unlike CreateOrderCommand, so those values
      // have no way in through this command.
      this.OrderId = orderId;
      this.DebtorIban = debtorIban;
      this.Title = title;
      this.Text = text;
      // IsSalary is not nullable, so a JSON body without it yields false.
      this.IsSalary = isSalary;
      this.DtaFile = dtaFile;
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

    public IFile DtaFile
    {
      get;
    }

    public override void Check()
    {
      base.Check();

      // Each field is tested for null only, in this order, so the first null among DebtorIban,
      // Title, Text and DtaFile names the exception. Empty strings pass.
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

      // The file itself is not opened or parsed here.
      if (this.DtaFile == null)
      {
        throw new ArgumentNullException("DtaFile");
      }
    }
  }
}
