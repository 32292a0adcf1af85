/*
 * Two SQL front ends built on the base editor's TextBox. SqlQueryControl passes the text to the
 * provider's ExecuteSql, puts each returned DataTable in its own grid tab, and returns a one-line
 * summary that the base RunEditor prints in Messages. SqlShellQueryControl turns the TextBox into
 * a console instead. The field start marks where the input after the latest prompt begins, and the
 * key handling keeps typing at or after that point. Enter runs that input, appends the fixed-width
 * text form of the result and writes a new prompt. Statements that were run go into history, where
 * Up and Down recall them.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using DevComponents.DotNetBar;
using Cymevio.Database.Provider;
using Cymevio.Framework.Services;

namespace Cymevio.Database.Query.Editor
{
    // SQL editor: runs the text (or the selection) and shows one grid per result set.
    public class SqlQueryControl : BaseQueryControl
    {
        public SqlQueryControl()
        {
            // Builds the results tab control that ShowResult and the base ShowMessage write into.
            AddRunPane();
        }

        /// <summary>
        /// Called by the base RunEditor, which clears the tabs beforehand and turns any exception
        /// thrown here into a Messages page.
        /// </summary>
        protected override string Execute(string sql)
        {
            var watch = Stopwatch.StartNew();
            int affected;
            // A negative affected count is treated as "not reported" and left out of the summary.
            var tables = provider.ExecuteSql(sql, out affected);
            for (int i = 0; i < tables.Count; i++)
            {
                ShowResult(tables[i], "Result " + (i + 1));
            }
            // Example: 2 tables, affected 5, 12 ms gives "2 result set(s), 5 row(s) affected in 12
            // ms."; affected -1 with 1 table gives "1 result set(s) in 3 ms."
            return tables.Count + " result set(s)" + (affected >= 0 ? ", " + affected + " row(s) affected" : "") + " in " + watch.ElapsedMilliseconds + " ms.";
        }
    }

    // Console: the statement after the last prompt runs on Enter and its result or error is printed under it; Up/Down recall earlier ones.
    public class SqlShellQueryControl : BaseQueryControl
    {
        /// <summary>
        /// Every prompt is written after the output, so everything before start is earlier output.
        /// </summary>
        const string Prompt = "SQL> ";
        readonly List<string> history = new List<string>();
        /// <summary>
        /// start is the text index where the current input begins. recall is the history index
        /// shown by Up/Down, where history.Count means past the newest entry.
        /// </summary>
        int start, recall;

        public SqlShellQueryControl()
        {
            editor.Font = new Font(FontFamily.GenericMonospace, 9);
            // This handler is subscribed after the base constructor's handler, so it runs second
            // and resets the flag; console text never counts as an unsaved change.
            editor.TextChanged += (s, e) => ContentChanged = false;
            editor.KeyDown += OnKeyDown;
        }

        public override void Init(Form parent, DatabaseProvider provider, DockContainerItem docItem, IFrameworkServiceProvider ifsp, string filePath, string content)
        {
            base.Init(parent, provider, docItem, ifsp, filePath, content);
            // Writes the first prompt after any loaded content and sets start.
            Write("");
        }

        void Write(string text)
        {
            editor.AppendText(text + Prompt);
            // start is taken after the prompt is appended, so the next input begins right after
            // "SQL> ".
            start = editor.TextLength;
        }

        void OnKeyDown(object sender, KeyEventArgs e)
        {
            // A caret left in earlier output is moved to the end, so typed keys land in the input;
            // Ctrl combinations such as copying are left alone.
            if (editor.SelectionStart < start && !e.Control)
            {
                editor.Select(editor.TextLength, 0);
            }
            if (e.KeyCode == Keys.Enter)
            {
                // Stops the TextBox from inserting its own newline; RunLine appends one itself.
                e.SuppressKeyPress = true;
                RunLine();
            }
            else if ((e.KeyCode == Keys.Up || e.KeyCode == Keys.Down) && history.Count > 0)
            {
                e.SuppressKeyPress = true;
                // Up steps back and Down steps forward, clamped to 0..Count-1. With 3 entries and
                // recall 3 (just after a run), Up gives 2, Up again gives 1, and Down gives 2;
                // Down at 2 stays at 2.
                recall = Math.Max(0, Math.Min(history.Count - 1, recall + (e.KeyCode == Keys.Up ? -1 : 1)));
                // Replaces whatever follows the prompt with the recalled statement.
                editor.Select(start, editor.TextLength - start);
                editor.SelectedText = history[recall];
            }
            else if (e.KeyCode == Keys.Back && editor.SelectionStart <= start && editor.SelectionLength == 0)
            {
                // Backspace with the caret at start and nothing selected is dropped, so the prompt
                // text is not erased.
                e.SuppressKeyPress = true;
            }
        }

        public void RunLine()
        {
            // Everything after the prompt, so pasted multi-line statements run as one.
            string sql = editor.Text.Substring(start).Trim();
            editor.AppendText(Environment.NewLine);
            if (sql.Length > 0)
            {
                history.Add(sql);
                // Points recall just past the newest entry, so the next Up shows the statement
                // that was just run.
                recall = history.Count;
                Write(Run(sql) + Environment.NewLine);
            }
            else
            {
                // Empty input only writes a fresh prompt and adds nothing to history.
                Write("");
            }
        }

        string Run(string sql)
        {
            if (provider == null)
            {
                return "There is no connection.";
            }
            try
            {
                int affected;
                var tables = provider.ExecuteSql(sql, out affected);
                // With no result set it prints the affected count, showing a negative count as 0.
                // Otherwise every table is formatted, and the results are joined by newlines.
                return tables.Count == 0 ? Math.Max(affected, 0) + " row(s) affected." : string.Join(Environment.NewLine, tables.Select(Format));
            }
            catch (Exception ex)
            {
                // Errors are printed rather than thrown, so the console stays usable.
                return "Error: " + ex.Message;
            }
        }

        // A table in fixed-width columns (cells cut at 40 characters).
        static string Format(DataTable t)
        {
            var cols = t.Columns.Cast<DataColumn>().ToList();
            // Each cell goes through Convert.ToString, which gives "" for DBNull.
            var rows = t.Rows.Cast<DataRow>().Select(r => cols.Select(c => Convert.ToString(r[c])).ToArray()).ToList();
            // The header goes in as row 0 so that column names count toward the widths.
            rows.Insert(0, cols.Select(c => c.ColumnName).ToArray());
            // A column's width is its longest header or cell text, at most 40; "id" with values
            // "1" and "12345" gives 5. Widths are measured before the dash row is added.
            var width = cols.Select((c, i) => Math.Min(40, rows.Max(r => r[i].Length))).ToArray();
            rows.Insert(1, width.Select(w => new string('-', w)).ToArray());
            var sb = new StringBuilder();
            foreach (var r in rows)
            {
                // Each cell is cut to its width, padded and joined with " | ", and TrimEnd drops
                // the last column's padding. Widths [2,5] and the cells "1", "12345" give "1  |
                // 12345".
                sb.AppendLine(string.Join(" | ", r.Select((v, i) => (v.Length > width[i] ? v.Substring(0, width[i]) : v).PadRight(width[i]))).TrimEnd());
            }
            // The count covers data rows only, not the header or dash lines.
            return sb.Append("(" + t.Rows.Count + " row(s))").ToString();
        }
    }
}
