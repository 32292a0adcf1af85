using System;
using System.Data;
using System.Drawing;
using System.Drawing.Printing;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;

namespace Cymevio.Database.Reporting
{
    public static class ReportFactory
    {
        public static BaseReport CreateReport(Type reportType)
        {
            return (BaseReport)Activator.CreateInstance(reportType);
        }
    }

    // A report renders a data set as printable text.
    public abstract class BaseReport
    {
        public bool IsKeyValueReport { get; set; }

        public abstract string Render(DataSet ds, string title);
    }

    // One block per table: aligned columns, or "name : value" lines for single-row tables of a key-value report.
    public class FlatTableReport : BaseReport
    {
        public override string Render(DataSet ds, string title)
        {
            var sb = new StringBuilder();
            sb.AppendLine(string.IsNullOrEmpty(title) ? ds.DataSetName : title).AppendLine(DateTime.Now.ToString()).AppendLine();
            foreach (DataTable dt in ds.Tables)
            {
                sb.AppendLine(dt.TableName).AppendLine(new string('=', dt.TableName.Length));
                string[] heads = dt.Columns.Cast<DataColumn>().Select(c => c.ColumnName).ToArray();
                if (IsKeyValueReport && dt.Rows.Count == 1)
                {
                    int w = heads.Max(h => h.Length);
                    for (int i = 0; i < heads.Length; i++)
                        sb.AppendLine(heads[i].PadRight(w) + " : " + dt.Rows[0][i]);
                }
                else
                {
                    var rows = dt.Rows.Cast<DataRow>().Select(r => r.ItemArray.Select(v => Convert.ToString(v)).ToArray()).ToList();
                    int[] w = heads.Select((h, i) => Math.Min(40, rows.Select(r => r[i].Length).Concat(new[] { h.Length }).Max())).ToArray();
                    Func<string[], string> line = cells => string.Join(" | ", cells.Select((c, i) => (c.Length > w[i] ? c.Substring(0, w[i]) : c).PadRight(w[i])));
                    sb.AppendLine(line(heads)).AppendLine(string.Join("-+-", w.Select(x => new string('-', x))));
                    rows.ForEach(r => sb.AppendLine(line(r)));
                    sb.AppendLine(dt.Rows.Count + " row(s)");
                }
                sb.AppendLine();
            }
            return sb.ToString();
        }
    }

    // Shows rendered reports in a viewer window that can save or print them.
    public class ReportManager
    {
        private readonly string settingsPath;

        public ReportManager(string settingsPath)
        {
            this.settingsPath = settingsPath;
        }

        public void ViewReport(BaseReport report, DataSet ds, Form owner, string title)
        {
            Show(report.Render(ds, title), owner, string.IsNullOrEmpty(title) ? ds.DataSetName : title);
        }

        // A stored layout is a text header printed above the flat table report.
        public void ViewReport(byte[] layout, DataSet ds, Form owner, string title)
        {
            Show(Encoding.UTF8.GetString(layout) + Environment.NewLine + new FlatTableReport().Render(ds, title), owner, title);
        }

        private static void Show(string text, Form owner, string title)
        {
            using (var f = new Form { Text = "Report - " + title, Width = 800, Height = 600, StartPosition = FormStartPosition.CenterParent, ShowInTaskbar = false })
            {
                var box = new TextBox { Multiline = true, ReadOnly = true, WordWrap = false, ScrollBars = ScrollBars.Both, Dock = DockStyle.Fill, Font = new Font(FontFamily.GenericMonospace, 9f), Text = text.Replace("\r\n", "\n").Replace("\n", "\r\n") };
                var bar = new ToolStrip();
                bar.Items.Add("Save...", null, (s, e) => {
                    using (var dlg = new SaveFileDialog { Filter = "Text File (*.txt)|*.txt", FileName = title + ".txt" })
                        if (dlg.ShowDialog(f) == DialogResult.OK)
                            File.WriteAllText(dlg.FileName, box.Text);
                });
                bar.Items.Add("Print...", null, (s, e) => Print(box.Text, f));
                f.Controls.Add(box);
                f.Controls.Add(bar);
                f.ShowDialog(owner);
            }
        }

        private static void Print(string text, Form owner)
        {
            string[] lines = text.Split(new[] { "\r\n" }, StringSplitOptions.None);
            int next = 0;
            using (var font = new Font(FontFamily.GenericMonospace, 8f))
            using (var doc = new PrintDocument())
            using (var dlg = new PrintDialog { Document = doc })
            {
                doc.PrintPage += (s, e) => {
                    float y = e.MarginBounds.Top, h = font.GetHeight(e.Graphics);
                    while (next < lines.Length && y + h <= e.MarginBounds.Bottom)
                    {
                        e.Graphics.DrawString(lines[next++], font, Brushes.Black, e.MarginBounds.Left, y);
                        y += h;
                    }
                    e.HasMorePages = next < lines.Length;
                };
                if (dlg.ShowDialog(owner) == DialogResult.OK)
                    doc.Print();
            }
        }
    }
}
