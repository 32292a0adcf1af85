/*
 * Declares a plain Windows Forms window whose only shown behavior is creating its controls when it
 * is constructed.
 */
using System.Data.SqlTypes;
using System.Windows.Forms;
using Cymevio.Common.Utility;
using Cymevio.Config;
using Cymevio.Common.Framework;
using Cymevio.Common.Database.Provider;
using DevComponents.DotNetBar;
using Cymevio.Common.Timer;
using Cymevio.Database.Logic;
using Cymevio.Database.Shared;
using Cymevio.Database.Logic.Win;
using Cymevio.Database.Core;
using Cymevio.Database.Data;
using Cymevio.Database.Shared.Win;
using Cymevio.Database.Shared.Win.Controls;

namespace Cymevio.Database.Main
{
    public partial class DbSettingsClient : Form
    {
        #region constructor & destructor

        public DbSettingsClient()
        {
            // InitializeComponent has to run before any other code touches the form's controls,
            // because until then those control fields are still null.
            InitializeComponent();
        }

        #endregion
    }
}
