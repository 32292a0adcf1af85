/*
 * Collects a user name and a matching password and passes them to the save callback; validation
 * failures are raised as exceptions from Commit.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Cymevio.Database.Main.Dialogs
{
    // A new user's name and password, or a user's new password; OK runs save(name, password) and stays open on an error.
    public class UserDialog : BaseDialog
    {
        private readonly Action<string, string> save;
        private readonly TextBox name, password, confirm;

        /// <summary>
        /// A null user means a new user with an editable name; otherwise the name is shown
        /// read-only.
        /// </summary>
        public UserDialog(string user, Action<string, string> save) : base(user == null ? "New User" : "Change Password")
        {
            this.save = save;
            ClientSize = new Size(360, 150);
            name = Edit("User", user);
            name.ReadOnly = user != null;
            password = Field("Password", new TextBox { UseSystemPasswordChar = true });
            confirm = Field("Confirm password", new TextBox { UseSystemPasswordChar = true });
        }

        protected override bool Commit()
        {
            if (name.Text.Trim().Length == 0) throw new InvalidOperationException("Please enter a user name.");
            // Only equality is checked, so two empty passwords pass.
            if (password.Text != confirm.Text) throw new InvalidOperationException(Resources.PasswordNotEqual);
            // The name is trimmed, but the password is passed exactly as typed.
            save(name.Text.Trim(), password.Text);
            return true;
        }
    }
}
