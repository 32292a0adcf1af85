/*
 * Dialogs for the about box, licence state, trial reminders, licence activation, update checks and
 * support mail. AboutDialog and LicenseInfoDialog only show what their setters are given.
 * TrialForm shows the trial state, and TrialExpiredForm presets that text so the countdown in
 * SetInfo never replaces it. LicenseActivator passes the chosen file's bytes to EvaluationMonitor
 * and copies the file into the application folder only once the runtime reports a licence.
 * UpdateCheckForm queries the network inside its constructor, and SupportDialog sends its mail
 * synchronously from Commit.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Net;
using System.Net.Mail;
using System.Windows.Forms;
using IntelliLock.Licensing;

namespace Cymevio.Database.Main.Dialogs
{
    public class AboutDialog : BaseDialog
    {
        /// <summary>
        /// Docked left at a fixed width; Zoom scales the image to fit without distorting it.
        /// </summary>
        private readonly PictureBox logo = new PictureBox() { Dock = DockStyle.Left, Width = 140, SizeMode = PictureBoxSizeMode.Zoom };
        /// <summary>
        /// Each label is created through Field in the constructor, which also puts it under its
        /// caption.
        /// </summary>
        private readonly Label product, version, license, copyright;

        public AboutDialog() : base("About", false)
        {
            content.Controls.Add(logo);
            product = Field("Product", new Label { AutoSize = true });
            version = Field("Version", new Label { AutoSize = true });
            license = Field("License", new Label { AutoSize = true });
            copyright = Field("Copyright", new Label { AutoSize = true });
        }

        public void SetTitle(string title)
        {
            Text = "About " + title;
        }

        public void SetLogo(Image image)
        {
            logo.Image = image;
        }

        public void SetProductName(string name)
        {
            product.Text = name;
        }

        public void SetVersion(string v)
        {
            version.Text = v;
        }

        public void SetLicenseInfo(object info)
        {
            // A null object, or one whose ToString returns null, gives an empty label.
            license.Text = (info == null ? null : info.ToString()) ?? "";
        }

        public void Copyright(string text)
        {
            copyright.Text = text;
        }
    }

    public class LicenseInfoDialog : BaseDialog
    {
        public LicenseInfoDialog() : base("License Information", false) { }

        public void SetLicenseInfo(IDictionary info)
        {
            var sb = new System.Text.StringBuilder();
            // Each entry becomes one "Key: Value" line in the dictionary's enumeration order.
            if (info != null) foreach (DictionaryEntry e in info) sb.AppendLine(e.Key + ": " + e.Value);
            // A null or empty dictionary leaves the builder empty, so the fallback sentence is
            // shown instead.
            Memo(sb.Length > 0 ? sb.ToString() : "No license information available.");
        }
    }

    // Start-up trial reminder: trial state and message; Buy opens the order page, Activate the activator, Continue closes.
    public class TrialForm : BaseDialog
    {
        /// <summary>
        /// Opened by the Buy Now button and quoted in its error message.
        /// </summary>
        public const string OrderPage = "http://www.vendor.example";
        /// <summary>
        /// Protected so TrialExpiredForm can replace the logo and state text.
        /// </summary>
        protected readonly PictureBox logo = new PictureBox() { Dock = DockStyle.Left, Width = 120, SizeMode = PictureBoxSizeMode.Zoom };
        protected readonly Label state = new Label() { Dock = DockStyle.Top, Height = 28 };
        protected readonly TextBox msg;

        /// <summary>
        /// With showLicRequest the state text is set here, and SetInfo then keeps it instead of
        /// showing days left.
        /// </summary>
        public TrialForm(ApplicationManager app, bool showLicRequest) : base("Trial Version", false)
        {
            ClientSize = new Size(560, 380);
            ((Button)CancelButton).Text = "Continue";
            // The message box is created before state and logo are added to the content panel.
            msg = Memo("");
            content.Controls.Add(state);
            content.Controls.Add(logo);
            if (showLicRequest) state.Text = "No valid license was found.";
            // Activation is delegated to the ApplicationManager passed in; DialogResult.None keeps
            // this button from carrying a dialog result.
            AddButton("Activate...", DialogResult.None, (s, e) => app.ActivateSoftware());
            AddButton("Buy Now", DialogResult.None, (s, e) =>
            {
                // On .NET Framework, Process.Start with a URL hands it to the default browser; any
                // failure is shown in a message box with the dialog title instead of propagating.
                try { Process.Start(OrderPage); }
                catch (Exception ex) { MessageBox.Show(this, "The order page " + OrderPage + " could not be opened: " + ex.Message, Text); }
            });
        }

        public void SetInfo(Bitmap image, string product, string text, int daysLeft)
        {
            // The product name replaces the constructor's title.
            Text = product + " - Trial Version";
            logo.Image = image;
            // A TextBox needs CRLF line breaks, so bare LF is widened; null text becomes empty.
            msg.Text = (text ?? "").Replace("\n", "\r\n");
            // Only an empty state is filled. For example, daysLeft 5 with the licence not in
            // TrialModeFinished gives "Trial: 5 days left", while 0 days or a finished trial gives
            // "Trial expired".
            if (state.Text.Length == 0)
                state.Text = daysLeft > 0 && LicenseManager.License != LicenseStatus.TrialModeFinished
                    ? "Trial: " + daysLeft + " days left" : "Trial expired";
        }
    }

    public class TrialExpiredForm : TrialForm
    {
        /// <summary>
        /// The base gets false, so its state stays empty until this constructor sets the expiry
        /// sentence, which SetInfo will then leave in place.
        /// </summary>
        public TrialExpiredForm(ApplicationManager app) : base(app, false)
        {
            Text = "Trial Expired";
            state.Text = "Your trial period has expired. Please purchase a license to continue using this function.";
        }

        public void SetText(string text)
        {
            // Same line-break conversion as TrialForm.SetInfo, but the title and state are left
            // alone.
            msg.Text = (text ?? "").Replace("\n", "\r\n");
        }

        public void SetLogo(Bitmap image)
        {
            logo.Image = image;
        }
    }

    // Hands the chosen licence file to the licensing runtime; only a licence it accepts is kept in the application folder.
    public class LicenseActivator : BaseDialog
    {
        /// <summary>
        /// Folder that receives a copy of an accepted licence file.
        /// </summary>
        private readonly string appPath;
        private readonly TextBox file;
        private readonly Label result = new Label() { Dock = DockStyle.Bottom, Height = 40 };
        /// <summary>
        /// Both are replaced by SetInfo; until then Browse offers all files and the success box is
        /// empty.
        /// </summary>
        private string filter = "All Files (*.*)|*.*", success = "";

        public LicenseActivator(string appPath) : base("License Activation")
        {
            this.appPath = appPath;
            content.Controls.Add(result);
            file = Edit("License file", "");
            AddButton("Browse...", DialogResult.None, (s, e) =>
            {
                // The filter is read when Browse is clicked, so a SetInfo call after construction
                // still applies.
                using (var ofd = new OpenFileDialog { Filter = filter })
                {
                    if (ofd.ShowDialog(this) == DialogResult.OK) file.Text = ofd.FileName;
                }
            });
        }

        public void SetInfo(string product, string successMsg, string fileFilter)
        {
            filter = fileFilter;
            success = successMsg;
            Text = product + " - License Activation";
        }

        protected override bool Commit()
        {
            // An empty or non-existent path fails here before anything reaches the licensing
            // runtime.
            if (!File.Exists(file.Text))
            {
                result.Text = "Please choose a license file.";
                return false;
            }
            // The whole file is handed to the runtime, and its verdict is read back from
            // IsLicensed afterwards.
            EvaluationMonitor.LoadLicense(File.ReadAllBytes(file.Text));
            if (!EvaluationMonitor.IsLicensed)
            {
                result.Text = "The license file is not valid. " + Application.ProductName + " stays in trial mode.";
                return false;
            }
            // The file keeps its name in appPath, and any file of that name already there is
            // overwritten.
            File.Copy(file.Text, Path.Combine(appPath, Path.GetFileName(file.Text)), true);
            MessageBox.Show(this, success, Text);
            return true;
        }
    }

    public class UpdateInfoForm : BaseDialog
    {
        public UpdateInfoForm() : base("Update Available", false) { }

        public void SetInfo(Version current, Version newer)
        {
            Memo("A newer version " + newer + " is available. Installed version: " + current + ".");
        }
    }

    // Asks the update address in the settings for the newest version (plain text) and compares it with this one.
    public class UpdateCheckForm : BaseDialog
    {
        /// <summary>
        /// The request runs inside the constructor, so creating the form waits for the server for
        /// up to the timeout.
        /// </summary>
        public UpdateCheckForm(Version current) : base("Check for Updates", false)
        {
            string url = Program.appSettings.GeneralSettings.UpdateUrl, text;
            try
            {
                var req = WebRequest.Create(url);
                // The timeout is in milliseconds: 10 seconds.
                req.Timeout = 10000;
                using (var r = new StreamReader(req.GetResponse().GetResponseStream()))
                {
                    // The whole response body, trimmed, must be a version string; text such as
                    // "1.5" parses, and anything else throws into the general catch below.
                    var newest = new Version(r.ReadToEnd().Trim());
                    // Versions compare field by field: installed 1.4.2 against "1.5" finds minor 5
                    // above 4 and reports the newer version.
                    text = newest > current ? "A newer version " + newest + " is available. Installed version: " + current + "."
                        : "Version " + current + " is up to date.";
                }
            }
            catch (WebException ex) { text = "The update server " + url + " cannot be reached: " + ex.Message; }
            catch (Exception ex) { text = "The update server " + url + " sent no valid version: " + ex.Message; }
            // Whichever branch ran, its text is the only content of the dialog.
            Memo(text);
        }
    }

    // Sends the user's message by mail through the SMTP host and port in the settings.
    public class SupportDialog : BaseDialog
    {
        /// <summary>
        /// The fixed recipient, also used as the sender when no e-mail address is entered.
        /// </summary>
        public const string Address = "office@vendor.example";
        private readonly TextBox name, mail, subject, body;

        public SupportDialog() : base("Feedback")
        {
            name = Edit("Name", "");
            mail = Edit("E-mail", "");
            subject = Edit("Subject", "");
            // The message box takes the remaining space and accepts Enter as a new line.
            body = Fill(new TextBox { Multiline = true, AcceptsReturn = true, ScrollBars = ScrollBars.Vertical });
            ((Button)AcceptButton).Text = "Send";
        }

        protected override bool Commit()
        {
            // A body of only spaces or line breaks counts as empty.
            if (body.Text.Trim().Length == 0)
            {
                MessageBox.Show(this, "Please write a message.", Text);
                return false;
            }
            var g = Program.appSettings.GeneralSettings;
            // The sender is the entered address with the entered name as display name; the mail
            // always goes to the fixed address.
            using (var m = new MailMessage(new MailAddress(mail.Text.Length > 0 ? mail.Text : Address, name.Text), new MailAddress(Address)))
            using (var c = new SmtpClient(g.SmtpHost, g.SmtpPort))
            {
                m.Subject = subject.Text;
                m.Body = body.Text;
                // Sends synchronously, so any SMTP exception leaves Commit before the thank-you
                // box.
                c.Send(m);
            }
            MessageBox.Show(this, "Thank you! Your message has been sent.", Text);
            return true;
        }
    }
}
