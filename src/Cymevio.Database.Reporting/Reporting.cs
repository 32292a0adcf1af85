/*
 * Prints and previews query results as paged tables. A BaseReport picks the DataTables from a
 * DataSet, and FlatTableReport can turn one-row tables into Name/Value lists. ReportPages lays the
 * tables out one page at a time. Starts records each page's resume point, and Draw adds the next
 * page's entry only when asked for the newest page, so pages have to be laid out in order from 0.
 * ReportManager.Show does a silent pass over all pages to learn their count and then paints the
 * chosen page. Print uses a fresh ReportPages for the printer's margins, and Save writes Render's
 * text through the owner form as an IFileSystem.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Drawing.Printing;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Cymevio.Framework.Services;

namespace Cymevio.Database.Reporting
{
    public static class ReportFactory
    {
        public static BaseReport CreateReport(Type reportType)
        {
            // reportType needs a public parameterless constructor and has to derive from
            // BaseReport; otherwise creation or the cast throws.
            return (BaseReport)Activator.CreateInstance(reportType);
        }
    }

    // A report picks the tables of a data set that it prints.
    public abstract class BaseReport
    {
        public bool IsKeyValueReport { get; set; }

        public abstract List<DataTable> GetTables(DataSet ds);
    }

    // Every table as it is; in a key-value report a one-row table becomes Name/Value rows.
    public class FlatTableReport : BaseReport
    {
        public override List<DataTable> GetTables(DataSet ds)
        {
            return ds.Tables.Cast<DataTable>().Select(dt => {
                // Tables with zero or several rows are returned unchanged, as the same objects.
                if (!IsKeyValueReport || dt.Rows.Count != 1)
                    return dt;
                var kv = new DataTable(dt.TableName);
                kv.Columns.Add("Name");
                kv.Columns.Add("Value");
                foreach (DataColumn c in dt.Columns)
                    kv.Rows.Add(c.ColumnName, Convert.ToString(dt.Rows[0][c]));
                return kv;
            }).ToList();
        }
    }

    // Lays the tables out on pages under the title: each table's name and header row, then its rows in ruled cells; the header
    // repeats on every page a table runs onto. Pages are laid out in turn: Starts holds where each page found so far begins.
    public class ReportPages
    {
        private readonly Font font = new Font(FontFamily.GenericSansSerif, 8f), bold = new Font(FontFamily.GenericSansSerif, 8f, FontStyle.Bold),
            big = new Font(FontFamily.GenericSansSerif, 14f, FontStyle.Bold);
        /// <summary>
        /// Cells stay on one line, end in an ellipsis when too long and are centred vertically.
        /// </summary>
        private readonly StringFormat cell = new StringFormat(StringFormatFlags.NoWrap) { Trimming = StringTrimming.EllipsisCharacter, LineAlignment = StringAlignment.Center };
        /// <summary>
        /// Widths are cached per table, so every page a table spans uses the same column widths.
        /// </summary>
        private readonly Dictionary<DataTable, float[]> widths = new Dictionary<DataTable, float[]>();
        private readonly string title;
        private readonly List<DataTable> tables;
        private Graphics g;
        /// <summary>
        /// Both are set on each Draw call and read by Text and Row.
        /// </summary>
        private bool draw;
        /// <summary>
        /// Starts[p] holds (table index, row index) where page p begins; page 0 begins at (0,0).
        /// </summary>
        public readonly List<Point> Starts = new List<Point> { Point.Empty };

        public ReportPages(string title, List<DataTable> tables)
        {
            this.title = title;
            this.tables = tables;
        }

        // Lays out page `page` (from 0) in the margins m, drawing it when draw is set; false when it is the last page.
        public bool Draw(Graphics graphics, Rectangle m, int page, bool draw)
        {
            g = graphics;
            this.draw = draw;
            int t = Starts[page].X, row = Starts[page].Y;
            // h is the row height: the font height plus 4 px.
            float h = font.GetHeight(g) + 4, y = m.Top;
            if (page == 0)
            {
                // Only the first page gets the title and the current date/time in the short "g"
                // format.
                string head = title + "\n" + DateTime.Now.ToString("g");
                Text(head, big, new RectangleF(m.Left, y, m.Width, m.Height), null);
                // Measuring within the page width accounts for a wrapped or multi-line title, and
                // one row height is left as a gap after it.
                y += g.MeasureString(head, big, m.Width).Height + h;
            }
            float top = y;
            // Drawn at m.Bottom, so the page number sits in the bottom margin below the laid-out
            // area.
            Text("Page " + (page + 1), font, new RectangleF(m.Left, m.Bottom, m.Width, h), null);
            // After each table, the row index resets to 0 and a blank row height separates it from
            // the next table.
            for (; t < tables.Count; t++, row = 0, y += h)
            {
                DataTable dt = tables[t];
                // A table not yet started needs room for its name, header and one row (3h);
                // otherwise it moves to the next page. The y > top test lets it start anyway on a
                // page where nothing has been placed yet, so a page is never left empty.
                if (row == 0 && y + 3 * h > m.Bottom && y > top)
                    break;
                if (row == 0)
                {
                    // The name appears only where a table starts; pages it continues onto repeat
                    // just the header row.
                    Text(dt.TableName, bold, new RectangleF(m.Left, y, m.Width, h), cell);
                    y += h;
                }
                float[] w = Widths(dt, m.Width);
                Row(dt.Columns.Cast<DataColumn>().Select(c => c.ColumnName), w, m.Left, y, h, bold);
                // Rows are added while the next one still fits above m.Bottom.
                for (y += h; row < dt.Rows.Count && y + h <= m.Bottom; row++, y += h)
                    Row(dt.Rows[row].ItemArray.Select(v => Convert.ToString(v)), w, m.Left, y, h, font);
                // When rows remain, the page ends and row becomes the resume point.
                if (row < dt.Rows.Count)
                    break;
            }
            // Every table is finished, so this is the last page.
            if (t >= tables.Count)
                return false;
            // The next page's start is added only once, so drawing an earlier page again (preview
            // navigation) adds no duplicates. For example, page 0 ending at table 1, row 40 gives
            // Starts = [(0,0),(1,40)].
            if (Starts.Count == page + 1)
                Starts.Add(new Point(t, row));
            return true;
        }

        private void Text(string s, Font f, RectangleF r, StringFormat sf)
        {
            // In the measuring pass nothing is painted, but the layout is the same, so Starts
            // matches the drawn pages.
            if (draw)
                g.DrawString(s, f, Brushes.Black, r, sf);
        }

        private void Row(IEnumerable<string> values, float[] w, float x, float y, float h, Font f)
        {
            int i = 0;
            foreach (string v in values)
            {
                if (draw)
                    g.DrawRectangle(Pens.Gray, x, y, w[i], h);
                Text(v, f, new RectangleF(x + 2, y, w[i] - 4, h), cell);
                // values must have one entry per column, in column order.
                x += w[i++];
            }
        }

        // Column widths from the header and the first rows, shrunk together to the page's width.
        private float[] Widths(DataTable dt, int width)
        {
            float[] w;
            if (!widths.TryGetValue(dt, out w))
            {
                // Each column's width is the widest of its header (bold) and the first 100 cells,
                // plus 8 px; longer cells further down are cut with the ellipsis format.
                w = dt.Columns.Cast<DataColumn>().Select(c => dt.Rows.Cast<DataRow>().Take(100).Select(r => g.MeasureString(Convert.ToString(r[c]), font).Width)
                    .Concat(new[] { g.MeasureString(c.ColumnName, bold).Width }).Max() + 8).ToArray();
                float sum = w.Sum();
                // Widths that exceed the page are scaled down together: 300 and 500 on a width of
                // 707 (sum 800) become about 265 and 442.
                widths[dt] = w = sum > width ? w.Select(x => x * width / sum).ToArray() : w;
            }
            return w;
        }

        // The report as plain text, for saving.
        public string Render()
        {
            var sb = new StringBuilder().AppendLine(title).AppendLine(DateTime.Now.ToString("g")).AppendLine();
            foreach (DataTable dt in tables)
            {
                var rows = dt.Rows.Cast<DataRow>().Select(r => r.ItemArray.Select(v => Convert.ToString(v)).ToArray()).ToList();
                string[] heads = dt.Columns.Cast<DataColumn>().Select(c => c.ColumnName).ToArray();
                // A column's width is its longest cell or header text, capped at 40.
                int[] w = heads.Select((s, i) => Math.Min(40, rows.Select(r => r[i].Length).Concat(new[] { s.Length }).Max())).ToArray();
                Func<string[], string> line = cells => string.Join(" | ", cells.Select((s, i) => (s.Length > w[i] ? s.Substring(0, w[i]) : s).PadRight(w[i])));
                // "-+-" lines up with " | ": widths [2,5] give "---+------", the same length as
                // "xx | xxxxx".
                sb.AppendLine(dt.TableName).AppendLine(line(heads)).AppendLine(string.Join("-+-", w.Select(x => new string('-', x))));
                rows.ForEach(r => sb.AppendLine(line(r)));
                sb.AppendLine(dt.Rows.Count + " row(s)").AppendLine();
            }
            return sb.ToString();
        }
    }

    // The report viewer: a print preview of the pages (A4 at 100 dpi) that prints them and saves the report as text.
    public class ReportManager
    {
        /// <summary>
        /// A4 at 100 dpi is 827×1169 px. Margins of 60 px leave 707 px of width, and a height of
        /// 1029 ends 80 px above the bottom, which leaves room for the page number.
        /// </summary>
        private static readonly Rectangle margins = new Rectangle(60, 60, 707, 1029);

        public ReportManager(string settingsPath)
        {
        }

        public void ViewReport(BaseReport report, DataSet ds, Form owner, string title)
        {
            // An empty title falls back to the data set's name.
            Show(report.GetTables(ds), owner, string.IsNullOrEmpty(title) ? ds.DataSetName : title, "");
        }

        // A stored layout is text printed under the title.
        public void ViewReport(byte[] layout, DataSet ds, Form owner, string title)
        {
            // The layout bytes are read as UTF-8 and added on a new line after the title, so they
            // print in the title font.
            Show(new FlatTableReport().GetTables(ds), owner, title, "\n" + Encoding.UTF8.GetString(layout));
        }

        private static void Show(List<DataTable> tables, Form owner, string title, string layout)
        {
            var pages = new ReportPages(title + layout, tables);
            int page = 0;
            using (var bmp = new Bitmap(827, 1169))
            using (var f = new Form { Text = "Report - " + title, Width = 900, Height = 800, StartPosition = FormStartPosition.CenterParent, ShowInTaskbar = false })
            {
                // At 100 dpi the bitmap is an A4 page and the margins are in pixels; text is
                // measured against this Graphics.
                bmp.SetResolution(100, 100);
                using (var g = Graphics.FromImage(bmp))
                    while (pages.Draw(g, margins, page, false))
                        page++;
                var box = new PictureBox { SizeMode = PictureBoxSizeMode.AutoSize, Image = bmp };
                var panel = new Panel { Dock = DockStyle.Fill, AutoScroll = true };
                var bar = new ToolStrip { GripStyle = ToolStripGripStyle.Hidden };
                var label = new ToolStripLabel();
                Action<int> go = p => {
                    // Clamped to the known pages, so Previous on the first page and Next on the
                    // last change nothing.
                    page = Math.Max(0, Math.Min(p, pages.Starts.Count - 1));
                    using (var g = Graphics.FromImage(bmp))
                    {
                        // The bitmap is reused for every page, so it is cleared first.
                        g.Clear(Color.White);
                        pages.Draw(g, margins, page, true);
                    }
                    label.Text = "Page " + (page + 1) + " of " + pages.Starts.Count;
                    // The Image object stays the same, so the box has to be told to repaint.
                    box.Invalidate();
                };
                // Printing lays pages out with the printer's MarginBounds, so it needs its own
                // Starts and width cache, built from page 0.
                bar.Items.Add("Print...", null, (s, e) => Print(new ReportPages(title + layout, tables), f, title));
                bar.Items.Add("Save...", null, (s, e) => {
                    using (var ms = new MemoryStream(Encoding.UTF8.GetBytes(pages.Render())))
                        ((IFileSystem)owner).Save("Reports", string.Concat(title.Split(Path.GetInvalidFileNameChars())) + ".txt", "Text File (*.txt)|*.txt", ms);
                });
                bar.Items.Add("Previous", null, (s, e) => go(page - 1));
                bar.Items.Add(label);
                bar.Items.Add("Next", null, (s, e) => go(page + 1));
                go(0);
                panel.Controls.Add(box);
                f.Controls.Add(panel);
                f.Controls.Add(bar);
                // Blocks until the preview closes; the using blocks then dispose the form and the
                // bitmap.
                f.ShowDialog(owner);
            }
        }

        private static void Print(ReportPages pages, Form owner, string title)
        {
            int page = 0;
            using (var doc = new PrintDocument { DocumentName = title })
            using (var dlg = new PrintDialog { Document = doc })
            {
                // Pages are drawn in order, starting from 0 for each print, and Draw's return
                // value tells the printer whether another page follows.
                doc.PrintPage += (s, e) => e.HasMorePages = pages.Draw(e.Graphics, e.MarginBounds, page++, true);
                try
                {
                    if (dlg.ShowDialog(owner) == DialogResult.OK)
                        doc.Print();
                }
                catch (InvalidPrinterException ex)
                {
                    // A printer error is shown in a message box instead of propagating.
                    MessageBox.Show(owner, ex.Message, title);
                }
            }
        }
    }
}
