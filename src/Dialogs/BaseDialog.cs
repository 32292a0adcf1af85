/*
 * Builds the shared modal dialog: a content panel that fills the form and a button row at the
 * bottom. Helpers add labelled fields, a single control that fills the panel, read-only text or a
 * grid. Subclasses call these helpers from their constructors and override Commit. When the dialog
 * closes with OK, OnFormClosing runs Commit. If Commit returns false or throws, the dialog stays
 * open, and an exception's message is shown first.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Cymevio.Database.Main.Dialogs
{
    // Shared dialog frame: a content panel above a right-aligned button row; Commit() runs on OK.
    public class BaseDialog : Form
    {
        protected Panel content = new Panel() { Dock = DockStyle.Fill, Padding = new Padding(8) };
        /// <summary>
        /// RightToLeft flow puts the first button added at the right edge. Cancel is added before
        /// OK, so OK sits to its left, and buttons added later by subclasses go further left.
        /// </summary>
        protected FlowLayoutPanel buttons = new FlowLayoutPanel() { Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, Height = 38, Padding = new Padding(4) };
        private TableLayoutPanel fields;

        public BaseDialog(string title, bool cancel = true)
        {
            Text = title;
            ClientSize = new Size(500, 340);
            StartPosition = FormStartPosition.CenterParent;
            MinimizeBox = MaximizeBox = ShowInTaskbar = false;
            // content is added before buttons, so docking lays out the bottom row first and
            // content fills the space left above it.
            Controls.Add(content);
            Controls.Add(buttons);
            if (cancel)
            {
                CancelButton = AddButton("Cancel", DialogResult.Cancel);
                AcceptButton = AddButton("OK", DialogResult.OK);
            }
            else
            {
                // Only a Cancel-result button is added here, so closing never reports OK and
                // Commit is not run unless a subclass adds an OK-result button.
                CancelButton = AddButton("Close", DialogResult.Cancel);
            }
        }

        protected Button AddButton(string text, DialogResult result, EventHandler click = null)
        {
            var b = new Button { Text = text, DialogResult = result, AutoSize = true };
            if (click != null) b.Click += click;
            buttons.Controls.Add(b);
            return b;
        }

        // A labelled row in the field table at the top of the content panel.
        protected T Field<T>(string label, T c) where T : Control
        {
            if (fields == null)
            {
                fields = new TableLayoutPanel { Dock = DockStyle.Top, AutoSize = true, ColumnCount = 2 };
                fields.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
                fields.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100));
                content.Controls.Add(fields);
            }
            c.Anchor = AnchorStyles.Left | AnchorStyles.Right;
            // The table has two columns and fills row by row, so each label and the control added
            // after it share one row.
            fields.Controls.Add(new Label { Text = label, AutoSize = true, Anchor = AnchorStyles.Left });
            fields.Controls.Add(c);
            return c;
        }

        protected TextBox Edit(string label, string value)
        {
            return Field(label, new TextBox { Text = value ?? "" });
        }

        protected T Fill<T>(T c) where T : Control
        {
            c.Dock = DockStyle.Fill;
            content.Controls.Add(c);
            // BringToFront moves the control to the front of the z-order, which WinForms docks
            // last. It therefore fills what remains after the top field table and any side-docked
            // control.
            c.BringToFront();
            return c;
        }

        protected TextBox Memo(string text)
        {
            return Fill(new TextBox { Multiline = true, TabStop = false, ReadOnly = true, ScrollBars = ScrollBars.Both, Text = text ?? "" });
        }

        protected DataGridView Grid(object data)
        {
            return Fill(new DataGridView { ReadOnly = true, AllowUserToAddRows = false, AllowUserToDeleteRows = false, DataSource = data });
        }

        protected void NotAvailable(string job)
        {
            Memo(job + "\r\n\r\nThis function is not available in this version.");
        }

        protected virtual bool Commit()
        {
            return true;
        }

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            if (DialogResult == DialogResult.OK)
            {
                try { e.Cancel = !Commit(); }
                catch (Exception ex) { MessageBox.Show(this, ex.Message, Text); e.Cancel = true; }
                // The result is reset from OK to None so the modal dialog stays open and the user
                // can correct the input and press OK again.
                if (e.Cancel) DialogResult = DialogResult.None;
            }
            base.OnFormClosing(e);
        }
    }
}
