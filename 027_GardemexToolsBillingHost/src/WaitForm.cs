using Gardemex.Tools.Billing.Shared;
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Gardemex.Tools.Billing.Host
{
    /// <summary>
    /// Waiting dialog shown while an engine runs; Message is the text of its label.
    /// </summary>
    public sealed class WaitForm : Form, IWaitForm
    {
        private readonly Label label;

        public WaitForm()
        {
            Text = "Crésus";
            ClientSize = new Size(400, 60);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterScreen;
            label = new Label { Dock = DockStyle.Fill, TextAlign = ContentAlignment.MiddleCenter, Text = "..." };
            Controls.Add(label);
        }

        public string Message
        {
            get { return label.Text; }
            set
            {
                label.Text = value;
                Repaint();
            }
        }

        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            Repaint();
        }

        /// <summary>
        /// No message loop runs while the engine works: the window is painted here and now.
        /// </summary>
        private void Repaint()
        {
            Refresh();
            Application.DoEvents();
        }
    }
}
