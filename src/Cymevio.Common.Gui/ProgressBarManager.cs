/*
 * Shows a small progress window built in code. Show or Start opens it, closing any earlier window
 * first; StatusInfo updates the message and bar; Stop closes it. The bar runs as a marquee until
 * the first StatusInfo switches it to a continuous bar. StatusInfo and Stop go through Ui, which
 * runs them on the window's thread, so worker threads may call them; after Stop both do nothing.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Cymevio.Framework.Services;

namespace Cymevio.Common.Gui
{
    // A small modeless progress window: a message and a bar that advances with StatusInfo steps (0-100).
    public class ProgressBarManager
    {
        private Form form;
        private Label label;
        private ProgressBar bar;

        public void Show(IProgressService cancelService, string title, string msg, Control parent)
        {
            Open(title, msg, parent == null ? null : parent.FindForm());
        }

        public void Start(IProgressService cancelService, string title, string msg, Form parent)
        {
            Open(title, msg, parent);
        }

        public void Start(IProgressService cancelService, string title, string msg)
        {
            Open(title, msg, null);
        }

        public void StatusInfo(int step, string msg)
        {
            Ui(() => {
                label.Text = msg;
                bar.Style = ProgressBarStyle.Continuous;
                // Clamps the step, because Value throws outside 0 to 100: a step of 130 shows as
                // 100, -5 as 0.
                bar.Value = Math.Max(0, Math.Min(100, step));
            });
        }

        public void Stop()
        {
            // The field is cleared inside the call, so later StatusInfo or Stop calls find no
            // window and return.
            Ui(() => { form.Close(); form.Dispose(); form = null; });
        }

        private void Open(string title, string msg, Form owner)
        {
            // Closes a window left from an earlier Open, so only one shows at a time.
            Stop();
            form = new Form { Text = title, FormBorderStyle = FormBorderStyle.FixedDialog, ControlBox = false, ShowInTaskbar = false, ClientSize = new Size(380, 80), StartPosition = FormStartPosition.CenterScreen };
            label = new Label { Text = msg, Location = new Point(12, 12), Size = new Size(356, 28) };
            bar = new ProgressBar { Location = new Point(12, 46), Size = new Size(356, 20), Style = ProgressBarStyle.Marquee };
            form.Controls.Add(label);
            form.Controls.Add(bar);
            if (owner != null && owner.Visible)
            {
                form.StartPosition = FormStartPosition.Manual;
                // Centres over a visible owner: an owner at Left 100 with Width 800 and a form 400
                // wide put the form at 100 + (800 - 400) / 2 = 300.
                form.Location = new Point(owner.Left + (owner.Width - form.Width) / 2, owner.Top + (owner.Height - form.Height) / 2);
                form.Show(owner);
            }
            else
                form.Show();
            // Paints at once, since the caller often goes on working on the UI thread without
            // pumping messages.
            form.Refresh();
        }

        private void Ui(Action action)
        {
            // Reads the field once so a Stop on another thread cannot null it between the check
            // and the call.
            Form f = form;
            if (f == null || f.IsDisposed)
                return;
            if (f.InvokeRequired)
                f.Invoke(action);
            else
                action();
        }
    }
}
