/*
 * Dialog that takes a collection name and, on OK, creates it through the collection manager, then
 * exposes the created name in CollectionName.
 */
using System.Windows.Forms;
using Cymevio.Framework.Services;
using Cymevio.Database.Provider;
using Cymevio.Database.Core.Collection;

namespace Cymevio.Database.Main.Dialogs
{
    // Asks for a new collection's name and creates it; an empty name is refused here, a taken one by the server.
    public class CollectionSetupForm : BaseDialog
    {
        private readonly CollectionManager manager;
        private readonly IMessageService ims;
        private readonly TextBox name;

        public string CollectionName { get; private set; } = "";

        public CollectionSetupForm(CollectionManager manager, DatabaseProvider provider, IMessageService ims) : base("New Collection")
        {
            this.manager = manager;
            this.ims = ims;
            name = Edit("Name", "");
            ClientSize = new System.Drawing.Size(400, 110);
        }

        protected override bool Commit()
        {
            // The name is trimmed first, so spaces alone count as empty, and returning false keeps
            // the dialog open.
            string n = name.Text.Trim();
            if (n.Length == 0)
            {
                ims.ShowErrorDialog("Enter the name of the collection.");
                return false;
            }
            // A false result from CreateCollection also keeps the dialog open, and CollectionName
            // stays empty.
            if (!manager.CreateCollection(n)) return false;
            CollectionName = n;
            return true;
        }
    }
}
