/*
 * Lists the server's users and handles them with buttons in a panel of its own, next to the
 * inherited toolbar. New User and Change Password open UserDialog with the provider method that
 * saves the entry, and the list is filled again after OK. Drop User asks first, drops the user and
 * refills the list, showing any error.
 */
using System;
using System.Windows.Forms;
using Cymevio.Database.Main.Dialogs;
using Cymevio.Database.Provider;
using Cymevio.Database.Provider.Data;
using Cymevio.Framework.Services;

namespace Cymevio.Database.Main.Controls
{
    // The server's users: create one with a password, change a password, drop one.
    public class UserManagerControl : CommonObjectManager
    {
        public UserManagerControl()
        {
            // With single selection, Selected names exactly one user.
            listView.MultiSelect = false;
            var bar = new FlowLayoutPanel { Dock = DockStyle.Top, AutoSize = true };
            // Change Password does nothing while no user is selected.
            foreach (var b in new[] { Tuple.Create("New User...", (EventHandler)((s, e) => Edit(null, provider.CreateUser))),
                Tuple.Create("Change Password...", (EventHandler)((s, e) => { if (Selected != null) Edit(Selected, provider.ChangePassword); })), Tuple.Create("Drop User", (EventHandler)((s, e) => Drop())) })
            {
                var button = new Button { Text = b.Item1, AutoSize = true };
                button.Click += b.Item2;
                bar.Controls.Add(button);
            }
            Controls.Add(bar);
        }

        private string Selected
        {
            // The first cell holds the object's DisplayText, and that text is what the provider
            // receives as the user name.
            get { return listView.SelectedItems.Count > 0 ? listView.SelectedItems[0].Text : null; }
        }

        // Tools › User manager opens the tab without filling it.
        public override void InitEditor(DatabaseProvider provider, Form parentForm, IFrameworkServiceProvider ifsp, object hint)
        {
            base.InitEditor(provider, parentForm, ifsp, hint);
            PopulateUsers();
        }

        public void PopulateUsers()
        {
            FillItems(provider.GetDbObjects(new DbObjectCategory("Users", DbObjectType.User, Resources.User), null, true));
        }

        private void Edit(string user, Action<string, string> save)
        {
            using (var dlg = new UserDialog(user, save))
                if (dlg.ShowDialog(this) == DialogResult.OK) PopulateUsers();
        }

        private void Drop()
        {
            string user = Selected;
            // With no selection this returns before any dialog opens.
            if (user == null || ims.ShowQuestionDialog("Do you really want to drop the user '" + user + "'?") != DialogResult.Yes) return;
            // Errors from the drop or from the refill are shown instead of leaving the click
            // handler.
            try
            {
                provider.DropUser(user);
                PopulateUsers();
            }
            catch (Exception ex)
            {
                ims.ShowErrorDialog(ex);
            }
        }
    }
}
