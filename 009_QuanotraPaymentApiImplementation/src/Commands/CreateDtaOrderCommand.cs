/*
 * Carries the inputs for creating an order from a DtaFile: the order id, a title, a text, a
 * private flag and the file. The base constructor tags it as CommandTypes.CreateDtaOrder, and
 * Check guards the reference inputs before the command is run.
 */
using Quanotra.Payment.Api.Commands;
using Quanotra.Payment.Base.Config;
using Quanotra.Payment.Base.Utils;
using System;

namespace Quanotra.Payment.Api.Implementation.Commands
{
    internal sealed class CreateDtaOrderCommand : Command
    {
        /// <summary>
        /// Values are stored exactly as passed; nothing is validated until Check is called, so a
        /// command with a null title can still be constructed.
        /// </summary>
        public CreateDtaOrderCommand(Guid identification, IUserConfig userConfig, Guid orderId, string title, string text, bool isPrivate, IFile dtaFile) : base(identification, userConfig, CommandTypes.CreateDtaOrder)
        {
            this.OrderId = orderId;
            this.Title = title;
            this.Text = text;
            this.IsPrivate = isPrivate;
            this.DtaFile = dtaFile;
        }

        /// <summary>
        /// base.Check runs first, so failures in the shared command data surface before these
        /// checks; each ArgumentNullException is named with nameof, e.g. "Title" for a null title.
        /// </summary>
        public override void Check()
        {
            base.Check();

            if (this.OrderId == null)
            {
                throw new ArgumentNullException(nameof(this.OrderId));
            }

            if (this.Title == null)
            {
                throw new ArgumentNullException(nameof(this.Title));
            }

            if (this.Text == null)
            {
                throw new ArgumentNullException(nameof(this.Text));
            }

            if (this.DtaFile == null)
            {
                throw new ArgumentNullException(nameof(this.DtaFile));
            }
        }

        public Guid OrderId { get; }
        public string Title { get; }
        public string Text { get; }
        public bool IsPrivate { get; }
        public IFile DtaFile { get; }
    }
}
