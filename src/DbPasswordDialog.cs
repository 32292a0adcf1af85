/*
 * Defines a dialog window styled as a DotNetBar Office 2007 form.
 */
using DevComponents.DotNetBar;

namespace Cymevio.Database.Main
{
    public partial class DbPasswordDialog : Office2007Form
    {
        public DbPasswordDialog()
        {
            // Builds the dialog's controls; without this call the form opens empty.
            InitializeComponent();
        }
    }
}
