/*
 * Shows the initial SQL in a multiline text box that scrolls both ways. Commit copies the box's
 * text into SqlStatement and returns true, so callers read the edited statement from that
 * property.
 */
using System.Windows.Forms;
using Cymevio.Framework.Services;
using Cymevio.Database.Provider;
using Cymevio.Database.Main.Dialogs;

namespace Cymevio.Database.Shared.Win.QueryBuilder.Dialogs
{
    // For now a plain statement editor; the visual builder is not there yet.
    public class QueryBuilderForm : BaseDialog
    {
        private readonly TextBox sql;

        /// <summary>
        /// Stays empty until Commit copies the box's text into it.
        /// </summary>
        public string SqlStatement { get; private set; } = "";

        public QueryBuilderForm(IFrameworkServiceProvider ifsp, DatabaseProvider provider, string initialSql) : base("Query Builder")
        {
            sql = Fill(new TextBox { Multiline = true, ScrollBars = ScrollBars.Both, Text = initialSql });
        }

        protected override bool Commit()
        {
            SqlStatement = sql.Text;
            return true;
        }
    }
}
