using System;
using System.Collections;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace Cymevio.Database.Main.Dialogs
{
    public class AboutDialog : BaseDialog
    {
        private readonly PictureBox logo = new() { Dock = DockStyle.Left, Width = 140, SizeMode = PictureBoxSizeMode.Zoom };
        private readonly Label product, version, license, copyright;

        public AboutDialog() : base("About", false)
        {
            content.Controls.Add(logo);
            product = Field("Product", new Label { AutoSize = true });
            version = Field("Version", new Label { AutoSize = true });
            license = Field("License", new Label { AutoSize = true });
            copyright = Field("Copyright", new Label { AutoSize = true });
        }

        public void SetTitle(string title) => Text = "About " + title;
        public void SetLogo(Image image) => logo.Image = image;
        public void SetProductName(string name) => product.Text = name;
        public void SetVersion(string v) => version.Text = v;
        public void SetLicenseInfo(object info) => license.Text = info?.ToString() ?? "";
        public void Copyright(string text) => copyright.Text = text;
    }

    public class LicenseInfoDialog : BaseDialog
    {
        public LicenseInfoDialog() : base("License Information", false) { }

        public void SetLicenseInfo(IDictionary info)
        {
            var sb = new System.Text.StringBuilder();
            if (info != null) foreach (DictionaryEntry e in info) sb.AppendLine(e.Key + ": " + e.Value);
            Memo(sb.Length > 0 ? sb.ToString() : "No license information available.");
        }
    }

    // Start-up trial reminder: trial state, message and an activation button.
    public class TrialForm : BaseDialog
    {
        protected readonly PictureBox logo = new() { Dock = DockStyle.Left, Width = 120, SizeMode = PictureBoxSizeMode.Zoom };
        protected readonly Label state = new() { Dock = DockStyle.Top, Height = 28 };
        protected readonly TextBox msg;

        public TrialForm(ApplicationManager app, bool showLicRequest) : base("Trial Version", false)
        {
            ClientSize = new Size(560, 380);
            msg = Memo("");
            content.Controls.Add(state);
            content.Controls.Add(logo);
            if (showLicRequest) state.Text = "No valid license was found.";
            AddButton("Activate...", DialogResult.None, (s, e) => app.ActivateSoftware());
        }

        public void SetInfo(Bitmap image, string product, string text, int daysLeft)
        {
            Text = product + " - Trial Version";
            logo.Image = image;
            msg.Text = (text ?? "").Replace("\n", "\r\n");
            if (state.Text.Length == 0)
                state.Text = daysLeft > 0 && LicenseManager.License != LicenseStatus.TrialModeFinished
                    ? "Trial: " + daysLeft + " days left" : "Trial expired";
        }
    }

    public class TrialExpiredForm : TrialForm
    {
        public TrialExpiredForm(ApplicationManager app) : base(app, false)
        {
            Text = "Trial Expired";
            state.Text = "Your trial period has expired. Please purchase a license to continue using this function.";
        }

        public void SetText(string text) => msg.Text = (text ?? "").Replace("\n", "\r\n");
        public void SetLogo(Bitmap image) => logo.Image = image;
    }

    // Copies a chosen license file into the application folder; the license check itself stays with LicenseManager.
    public class LicenseActivator : BaseDialog
    {
        private readonly string appPath;
        private readonly TextBox file;
        private string filter = "All Files (*.*)|*.*";

        public LicenseActivator(string appPath) : base("License Activation")
        {
            this.appPath = appPath;
            file = Edit("License file", "");
            AddButton("Browse...", DialogResult.None, (s, e) =>
            {
                using var ofd = new OpenFileDialog { Filter = filter };
                if (ofd.ShowDialog(this) == DialogResult.OK) file.Text = ofd.FileName;
            });
        }

        public void SetInfo(string product, string successMsg, string fileFilter)
        {
            filter = fileFilter;
            Text = product + " - License Activation";
        }

        protected override bool Commit()
        {
            if (!File.Exists(file.Text)) return false;
            string target = Path.Combine(appPath, Path.GetFileName(file.Text));
            File.Copy(file.Text, target, true);
            MessageBox.Show(this, "The license file was copied to " + target + ".", Text);
            return true;
        }
    }

    public class UpdateInfoForm : BaseDialog
    {
        public UpdateInfoForm() : base("Update Available", false) { }
        public void SetInfo(Version current, Version newer) => Memo("A newer version " + newer + " is available. Installed version: " + current + ".");
    }

    public class UpdateCheckForm : BaseDialog
    {
        public UpdateCheckForm(Version current) : base("Check for Updates", false) => NotAvailable("Installed version: " + current + ".");
    }

    public class SupportDialog : BaseDialog
    {
        public SupportDialog() : base("Feedback", false) => NotAvailable("Send feedback or a bug report.");
    }

    // Error box with the exception and provider details below the message.
    public class AdvancedMessageDialog : BaseDialog
    {
        private AdvancedMessageDialog() : base("Error", false) { }

        public static void ShowErrorDialog(Form owner, string msg, Exception exp, string details)
        {
            using var d = new AdvancedMessageDialog();
            d.Memo((msg + "\r\n\r\n" + exp + "\r\n" + details).Replace("\n", "\r\n").Replace("\r\r", "\r"));
            d.ShowDialog(owner);
        }
    }

    public static class WarningMessageBox
    {
        public static void Show(Form owner, string msg, string reason) =>
            MessageBox.Show(owner, string.IsNullOrEmpty(reason) ? msg : msg + "\n\n" + reason, "Warning", MessageBoxButtons.OK, MessageBoxIcon.Warning);
    }
}
