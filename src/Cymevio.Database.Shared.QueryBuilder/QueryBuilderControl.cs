/*
 * Builds either a SELECT statement or a MongoDB find command from a set of controls: a table or
 * collection list, checked columns, a grid of column/operator/value conditions, an order column
 * with a descending flag, and a limit. Choosing a table reloads its column names and types. After
 * that, every edit rebuilds the preview text through Query, which picks the SQL or JSON builder by
 * the mode that InitEditor set. Run executes the built query against the provider; in SQL mode the
 * condition values are passed as parameters. The send button opens the built text in a new SQL or
 * JSON editor.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using MongoDB.Bson;
using Cymevio.Common.Framework.Controls;
using Cymevio.Database.Provider;
using Cymevio.Database.Provider.Data;
using Cymevio.Database.Provider.Mongo;
using Cymevio.Framework.Services;

namespace Cymevio.Database.Shared.QueryBuilder
{
    // Visual query builder (hint: "SQL" or "JSON"). SQL: table, columns, conditions, order and limit make a SELECT;
    // JSON: the same choices on a collection's fields make a find command.
    public class QueryBuilderControl : BaseWorkControl
    {
        /// <summary>
        /// The last two operators take no value: both builders test for the "NULL" suffix and
        /// ignore the value cell for them.
        /// </summary>
        static readonly string[] Operators = { "=", "<>", "<", "<=", ">", ">=", "LIKE", "IS NULL", "IS NOT NULL" };
        /// <summary>
        /// Operators absent from this map ("=", "LIKE", "IS NULL") put the value directly under the
        /// field name, which MongoDB reads as an equality, regex or null match; "IS NOT NULL"
        /// becomes $ne against null.
        /// </summary>
        static readonly Dictionary<string, string> MongoOperators = new Dictionary<string, string> {
            { "<>", "$ne" }, { "<", "$lt" }, { "<=", "$lte" }, { ">", "$gt" }, { ">=", "$gte" }, { "IS NOT NULL", "$ne" } };
        readonly DataGridView grid = new DataGridView { Dock = DockStyle.Fill, ReadOnly = true, AllowUserToAddRows = false };
        readonly TextBox sqlText = new TextBox { Dock = DockStyle.Top, Height = 60, Multiline = true, ReadOnly = true, ScrollBars = ScrollBars.Vertical };
        readonly DataGridView conditions = new DataGridView { Dock = DockStyle.Top, Height = 120 };
        readonly CheckedListBox columns = new CheckedListBox { Dock = DockStyle.Left, Width = 180, CheckOnClick = true };
        readonly ComboBox tables = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Width = 200 };
        readonly ComboBox order = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Width = 150 };
        readonly CheckBox descending = new CheckBox { Text = "Descending", AutoSize = true };
        readonly NumericUpDown limit = new NumericUpDown { Maximum = 1000000, Width = 80 };
        readonly DataGridViewComboBoxColumn conditionColumn = new DataGridViewComboBoxColumn { HeaderText = "Column", Width = 180 };
        readonly Button send = new Button { Text = "To SQL editor", AutoSize = true };
        /// <summary>
        /// Maps column or field name to .NET type for the selected table. LoadColumns replaces it,
        /// and Value reads it to convert condition text.
        /// </summary>
        Dictionary<string, Type> types = new Dictionary<string, Type>();
        /// <summary>
        /// Set once in InitEditor; it decides between collections and BuildJson on one side and
        /// tables and BuildSql on the other.
        /// </summary>
        bool json;

        public QueryBuilderControl()
        {
            // Handling DataError keeps the grid from showing its default error dialog for cell
            // values it cannot display.
            grid.DataError += (s, e) => e.ThrowException = false;
            conditions.Columns.Add(conditionColumn);
            var op = new DataGridViewComboBoxColumn { HeaderText = "Operator", Width = 100 };
            op.Items.AddRange(Operators);
            conditions.Columns.Add(op);
            conditions.Columns.Add(new DataGridViewTextBoxColumn { HeaderText = "Value", Width = 200 });
            conditions.DataError += (s, e) => e.ThrowException = false;
            var bar = new FlowLayoutPanel { Dock = DockStyle.Top, AutoSize = true };
            var run = new Button { Text = "Run", AutoSize = true };
            run.Click += (s, e) => RunQuery();
            // The SQL editor gets literal values (BuildSql with null args), because the text
            // leaves this control without a parameter list.
            send.Click += (s, e) => { if (json) mainService.AddJsonQueryEditor(BuildJson()); else mainService.AddSqlQueryEditor(BuildSql(null)); };
            foreach (Control c in new Control[] { new Label { Text = "Table", AutoSize = true }, tables, new Label { Text = "Order by", AutoSize = true }, order,
                descending, new Label { Text = "Limit", AutoSize = true }, limit, run, send })
            {
                bar.Controls.Add(c);
            }
            // WinForms docks the last added control first, so the bar takes the top edge and the
            // column list the left side below it. The conditions grid and the query text stack
            // under the bar to its right, and the result grid fills the rest.
            Controls.AddRange(new Control[] { grid, sqlText, conditions, columns, bar });
            // A new table rebuilds every column-dependent list through LoadColumns.
            tables.SelectedIndexChanged += (s, e) => LoadColumns();
            // One handler serves every input that changes the query, so the preview always matches
            // what Run would build.
            EventHandler changed = (s, e) => sqlText.Text = Query();
            order.SelectedIndexChanged += changed;
            descending.CheckedChanged += changed;
            limit.TextChanged += changed;
            // ItemCheck fires before the item's check state changes, so CheckedItems still holds
            // the old set. BeginInvoke defers the rebuild until after the change, and it needs a
            // window handle.
            columns.ItemCheck += (s, e) => { if (IsHandleCreated) BeginInvoke(changed, s, e); };
            conditions.CellValueChanged += (s, e) => changed(s, e);
            conditions.RowsRemoved += (s, e) => changed(s, e);
        }

        public override void InitEditor(DatabaseProvider provider, Form parentForm, IFrameworkServiceProvider ifsp, object hint)
        {
            base.InitEditor(provider, parentForm, ifsp, hint);
            // Any hint other than the exact string "JSON", null included, gives SQL mode.
            json = "JSON".Equals(hint);
            if (json)
            {
                send.Text = "To JSON editor";
            }
            // In JSON mode every object of the Collection list is offered; in SQL mode only
            // DbTable entries are, because BuildSql casts the selection to DbTable and returns an
            // empty string otherwise.
            provider.LoadTableList(false);
            tables.Items.AddRange(provider.CurrentDatabase[json ? DbObjectType.Collection : DbObjectType.Table].Where(o => json || o is DbTable).ToArray());
            if (tables.Items.Count > 0)
            {
                // Selecting the first entry raises SelectedIndexChanged, which runs LoadColumns
                // for it.
                tables.SelectedIndex = 0;
            }
        }

        // The table's columns with their types, read from an empty select; a collection's fields typed by their values.
        void LoadColumns()
        {
            var t = (DbObject)tables.SelectedItem;
            // "WHERE 1 = 0" matches no row, so the result carries only column names and types. It
            // is appended to the provider's select command as is.
            types = json ? FieldTypes(t.Name)
                : provider.ExecuteQuery(provider.GetSelectCmd(t.Name, t) + " WHERE 1 = 0").Columns.Cast<DataColumn>().ToDictionary(c => c.ColumnName, c => c.DataType);
            var names = types.Keys.ToArray();
            // Existing condition rows name columns of the previous table, so they are dropped
            // before the combo items are replaced.
            conditions.Rows.Clear();
            conditionColumn.Items.Clear();
            conditionColumn.Items.AddRange(names);
            columns.Items.Clear();
            columns.Items.AddRange(names);
            order.Items.Clear();
            // The empty first entry means no ordering; both builders test SelectedIndex > 0.
            order.Items.Add("");
            order.Items.AddRange(names);
            order.SelectedIndex = 0;
            sqlText.Text = Query();
        }

        // Field paths (MongoProvider.GetFields) with the type of their values in the first 100 documents: one type,
        // double when numbers of several types, else object.
        Dictionary<string, Type> FieldTypes(string collection)
        {
            var mongo = (MongoProvider)provider;
            // Types are judged from the first batch of a find limited to 100 documents.
            var docs = mongo.RunCommand(new BsonDocument { { "find", collection }, { "limit", 100 } }.ToJson())["cursor"]["firstBatch"].AsBsonArray;
            return mongo.GetFields(collection).ToDictionary(f => f, f => {
                // Follows the dotted path one part at a time; a missing part or a non-document
                // along the way gives null. Example: "a.b" on {a:{b:5}} yields 5, on {a:3} yields
                // null.
                var vals = docs.Select(d => f.Split('.').Aggregate(d, (v, p) => {
                    var x = v as BsonDocument;
                    BsonValue y;
                    return x != null && x.TryGetValue(p, out y) ? y : null;
                })).Where(v => v != null && !v.IsBsonNull).ToList();
                var kinds = vals.Select(v => MongoCommand.Value(v).GetType()).Distinct().ToList();
                // A field that is absent or only null in the sample has no values and gets object.
                // If the converted values of 1 and 2.5 differ in type, both are numeric, so the
                // field gets double. A string mixed with a number gives object.
                return kinds.Count == 1 ? kinds[0] : vals.Count > 0 && vals.All(v => v.IsNumeric) ? typeof(double) : typeof(object);
            });
        }

        string Query()
        {
            // The preview uses SQL literals, because BuildSql gets null args.
            return json ? BuildJson() : BuildSql(null);
        }

        // The find command: conditions as a filter (LIKE as an anchored regex), checked fields as the projection, sort and limit.
        public string BuildJson()
        {
            var t = tables.SelectedItem as DbObject;
            if (t == null)
            {
                // An empty string means nothing is selected; RunQuery treats it as nothing to run.
                return "";
            }
            var cmd = new BsonDocument("find", t.Name);
            var conds = new List<BsonElement>();
            foreach (DataGridViewRow r in conditions.Rows)
            {
                string col = r.Cells[0].Value as string, op = r.Cells[1].Value as string;
                // Rows without a column or an operator are skipped; an empty value cell becomes
                // "".
                if (r.IsNewRow || col == null || op == null)
                {
                    continue;
                }
                string text = Convert.ToString(r.Cells[2].Value);
                // LIKE example: "ab%" becomes "^ab.*$". Regex.Escape runs first so other regex
                // characters match literally ("a.b" gives "^a\.b$"); it leaves % and _ alone, so
                // they can be replaced afterwards.
                BsonValue v = op.EndsWith("NULL") ? BsonNull.Value
                    : op == "LIKE" ? new BsonRegularExpression("^" + Regex.Escape(text).Replace("%", ".*").Replace("_", ".") + "$") : BsonValue.Create(Value(col, op, text));
                string mop;
                // Example: age > "5" on an Int32 field gives age: {$gt: 5}; "=" gives age: 5.
                conds.Add(new BsonElement(col, MongoOperators.TryGetValue(op, out mop) ? new BsonDocument(mop, v) : v));
            }
            if (conds.Count > 0)
            {
                // Two conditions on one field cannot share a document, so they go into $and.
                // Example: age > 5 and age < 10 give {$and: [{age: {$gt: 5}}, {age: {$lt: 10}}]}.
                cmd["filter"] = conds.Select(e => e.Name).Distinct().Count() == conds.Count ? new BsonDocument(conds)
                    : new BsonDocument("$and", new BsonArray(conds.Select(e => new BsonDocument(e))));
            }
            var picked = columns.CheckedItems.Cast<string>().ToList();
            if (picked.Count > 0)
            {
                // Each checked field is included with 1, and unchecked ones are left out.
                cmd["projection"] = new BsonDocument(picked.Select(f => new BsonElement(f, 1)));
            }
            if (order.SelectedIndex > 0)
            {
                cmd["sort"] = new BsonDocument((string)order.SelectedItem, descending.Checked ? -1 : 1);
            }
            int n;
            if (int.TryParse(limit.Text, out n) && n > 0)
            {
                cmd["limit"] = n;
            }
            return cmd.ToJson();
        }

        // With args the condition values become parameters (@p0, ...) typed like their column; without, quoted literals for the editor.
        public string BuildSql(List<object> args)
        {
            var t = tables.SelectedItem as DbTable;
            if (t == null)
            {
                return "";
            }
            var picked = columns.CheckedItems.Cast<string>().Select(provider.Quote).ToList();
            // Keeps the provider's FROM part by cutting the leading "SELECT *" off its select
            // command and putting the chosen column list in front; this needs that command to
            // begin with exactly that text.
            string sql = "SELECT " + (picked.Count == 0 ? "*" : string.Join(", ", picked)) + provider.GetSelectCmd(t.Name, t).Substring("SELECT *".Length);
            var where = new List<string>();
            foreach (DataGridViewRow r in conditions.Rows)
            {
                string col = r.Cells[0].Value as string, op = r.Cells[1].Value as string;
                if (r.IsNewRow || col == null || op == null)
                {
                    continue;
                }
                // Null operators get no value. Otherwise the value is a quoted literal with single
                // quotes doubled (O'Brien gives 'O''Brien'), or, when args is given, a parameter
                // holding the result of Value.
                string text = Convert.ToString(r.Cells[2].Value);
                where.Add(provider.Quote(col) + " " + op + (op.EndsWith("NULL") ? "" : " " + (args == null ? "'" + text.Replace("'", "''") + "'" : Param(args, Value(col, op, text)))));
            }
            if (where.Count > 0)
            {
                // Conditions are only ever joined with AND.
                sql += " WHERE " + string.Join(" AND ", where);
            }
            if (order.SelectedIndex > 0)
            {
                sql += " ORDER BY " + provider.Quote((string)order.SelectedItem) + (descending.Checked ? " DESC" : "");
            }
            // Text, not Value: typed digits reach Value only when the box loses focus.
            int n;
            if (int.TryParse(limit.Text, out n) && n > 0)
            {
                sql += " LIMIT " + n;
            }
            return sql;
        }

        static string Param(List<object> args, object value)
        {
            args.Add(value);
            return "@p" + (args.Count - 1);
        }

        /// <summary>
        /// LIKE patterns and string or untyped columns keep the text. Other columns are converted
        /// with the invariant culture, so "1.5" parses with a dot on any machine. A failed
        /// conversion falls back to the text. Example: an Int32 column turns "42" into 42 and
        /// leaves "4x" as "4x".
        /// </summary>
        object Value(string col, string op, string text)
        {
            Type type;
            if (op != "LIKE" && types.TryGetValue(col, out type) && type != typeof(object) && type != typeof(string))
            {
                try
                {
                    return Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
                }
                catch (Exception) { }
            }
            return text;
        }

        public void RunQuery()
        {
            var args = new List<object>();
            // JSON mode leaves args empty, because its values sit inside the command.
            string sql = json ? BuildJson() : BuildSql(args);
            if (sql.Length == 0)
            {
                return;
            }
            try
            {
                // On an error the dialog shows and the grid keeps its previous result.
                grid.DataSource = provider.ExecuteQuery(sql, args.ToArray());
            }
            catch (Exception ex)
            {
                ims.ShowErrorDialog(ex);
            }
        }
    }
}
