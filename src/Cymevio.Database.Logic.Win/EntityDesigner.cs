/*
 * Draws an entity-relationship diagram of the chosen tables. Checking a table in the left list
 * adds a label box listing its columns with PK and FK markers, and the canvas paints one line for
 * each foreign key whose two tables both have boxes. Fill reloads tables and keys, drops boxes of
 * tables that are gone, relists the tables with their check state and rebuilds every box in place.
 * Box positions are kept in unscrolled canvas coordinates: AutoScrollPosition is added when
 * placing and subtracted when reading. DiagramData and DiagramBox are the XML form that Save
 * writes through the file system service and OpenFile reads back.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Cymevio.Common.Framework.Controls;
using Cymevio.Common.Serialization;
using Cymevio.Database.Main;
using Cymevio.Database.Provider;
using Cymevio.Database.Provider.Data;
using Cymevio.Framework.Services;

namespace Cymevio.Database.Logic.Win
{
    // A saved diagram: the tables shown and where.
    public class DiagramData
    {
        public List<DiagramBox> Boxes = new List<DiagramBox>();
    }

    public class DiagramBox
    {
        public string Table;
        public int X, Y;
    }

    // ER diagram tab: the checked tables as boxes of their columns, their foreign keys as lines between the boxes; a box moves
    // with the mouse. Saved as .erd in the project "Diagrams" folder.
    public class EntityDesigner : BaseWorkControl
    {
        protected readonly Panel canvas;
        private readonly CheckedListBox tables = new CheckedListBox { Dock = DockStyle.Left, Width = 180, CheckOnClick = true };
        /// <summary>
        /// One box per shown table, keyed by table name; a table is shown exactly when it has an
        /// entry here.
        /// </summary>
        private readonly Dictionary<string, Label> boxes = new Dictionary<string, Label>();
        /// <summary>
        /// Foreign keys from the last Fill; Paint draws them and Show uses them for the FK markers.
        /// </summary>
        private List<DbObject> keys = new List<DbObject>();
        // The diagram's file: a new name, or "../Diagrams/name" once saved or opened.
        private string file = "";
        /// <summary>
        /// Mouse position inside the box at MouseDown; each MouseMove shifts the box by the
        /// distance from this point.
        /// </summary>
        private Point grab;
        /// <summary>
        /// True while code changes check states, so the ItemCheck handler does not add or remove
        /// boxes then.
        /// </summary>
        private bool quiet;

        public EntityDesigner()
        {
            canvas = AddChild(new Panel { AutoScroll = true });
            Controls.Add(tables);
            var bar = new ToolStrip { GripStyle = ToolStripGripStyle.Hidden };
            bar.Items.Add("Save", null, (s, e) => Try(Save));
            bar.Items.Add("Refresh", null, (s, e) => Try(Fill));
            Controls.Add(bar);
            canvas.Paint += (s, e) => {
                Label a, b;
                // Both ends need a box; a key to a table that is not shown draws nothing, and a
                // key to its own table draws a zero-length line.
                foreach (var fk in keys)
                    if (boxes.TryGetValue(DatabaseProvider.Prop(fk, "tbl_name"), out a) && boxes.TryGetValue(DatabaseProvider.Prop(fk, "ref_table"), out b))
                        e.Graphics.DrawLine(Pens.Black, Center(a), Center(b));
            };
            tables.ItemCheck += (s, e) => {
                // ItemCheck fires before the check changes, so the new state comes from
                // e.NewValue.
                if (!quiet) Try(() => Show(tables.Items[e.Index].ToString(), e.NewValue == CheckState.Checked, null));
            };
        }

        private static Point Center(Control c)
        {
            return new Point(c.Left + c.Width / 2, c.Top + c.Height / 2);
        }

        public override void InitEditor(DatabaseProvider provider, Form parentForm, IFrameworkServiceProvider ifsp, object hint)
        {
            base.InitEditor(provider, parentForm, ifsp, hint);
            // A hint that is not a string leaves the file name empty.
            file = hint as string ?? "";
        }

        /// <summary>
        /// Stores the provider and sets both application fields, then fills the table list and
        /// boxes.
        /// </summary>
        public void AddItems(DatabaseProvider provider, ApplicationManager app)
        {
            this.provider = provider;
            ims = app;
            iapp = app;
            Try(Fill);
        }

        // The database's tables and foreign keys again; the boxes shown stay where they are.
        private void Fill()
        {
            provider.LoadTableList(true);
            keys = provider.GetForeignKeys(null);
            var names = provider.CurrentDatabase[DbObjectType.Table].Select(t => t.Name).ToList();
            // Copied with ToList because Show removes entries from boxes during the loop.
            foreach (var gone in boxes.Keys.Except(names).ToList())
                Show(gone, false, null);
            // The list is refilled quietly; a name is checked only when it already has a box.
            quiet = true;
            tables.Items.Clear();
            foreach (var n in names)
                tables.Items.Add(n, boxes.ContainsKey(n));
            quiet = false;
            // AutoScrollPosition is zero or negative, so subtracting it turns a box's screen
            // location into diagram coordinates, which Show adds back; each box is rebuilt where
            // it was with fresh column text, over a copy because Show replaces entries.
            foreach (var box in boxes.ToList())
                Show(box.Key, true, box.Value.Location - (Size)canvas.AutoScrollPosition);
        }

        // Shows a table's box at a place of the diagram (a free one when null), or takes it away.
        private void Show(string table, bool show, Point? at)
        {
            Label box;
            // Any existing box is removed first, so showing a table twice replaces its box instead
            // of duplicating it.
            if (boxes.TryGetValue(table, out box))
            {
                boxes.Remove(table);
                canvas.Controls.Remove(box);
                box.Dispose();
            }
            if (show)
            {
                // Columns of this table used in its own foreign keys, taken from comma-separated
                // lists, e.g. "a,b" gives a and b.
                var fks = keys.Where(k => DatabaseProvider.Prop(k, "tbl_name") == table).SelectMany(k => DatabaseProvider.Prop(k, "columns").Split(',')).ToList();
                box = new Label { BorderStyle = BorderStyle.FixedSingle, Padding = new Padding(4), Name = table,
                    Location = (at ?? new Point(20 + boxes.Count % 4 * 220, 20 + boxes.Count / 4 * 200)) + (Size)canvas.AutoScrollPosition };
                box.MouseDown += (s, e) => grab = e.Location;
                box.MouseMove += (s, e) => {
                    if (e.Button != MouseButtons.Left) return;
                    box.Location += new Size(e.X - grab.X, e.Y - grab.Y);
                    canvas.Invalidate();
                };
                boxes[table] = box;
                canvas.Controls.Add(box);
                // Sized in the canvas's font, by hand: Mono's AutoSize drops a line of a multi-line label.
                box.Text = table + "\n" + string.Join("\n", provider.GetColumnDefs(table).Select(c => (c.PrimaryKey ? "PK " : fks.Contains(c.Name) ? "FK " : "     ") + c.Name + " : " + c.FullType));
                box.Size = TextRenderer.MeasureText(box.Text, box.Font) + new Size(10, 10);
            }
            canvas.Invalidate();
        }

        private void Save()
        {
            var data = new DiagramData();
            foreach (var b in boxes)
                data.Boxes.Add(new DiagramBox { Table = b.Key, X = b.Value.Left - canvas.AutoScrollPosition.X, Y = b.Value.Top - canvas.AutoScrollPosition.Y });
            // Only the file name is kept, e.g. "../Diagrams/a.erd" gives "a.erd".
            string name = Path.GetFileName(file);
            using (var ms = SerializationUtility.SerializeXml<DiagramData>(data))
                ifsp.GetService<IFileSystem>().Save("Diagrams", name, ms);
            file = "../Diagrams/" + name;
        }

        public override void OpenFile(string filePath, Stream data)
        {
            file = filePath;
            Try(() => {
                var d = SerializationUtility.DeserializeXml<DiagramData>(data);
                Fill();
                quiet = true;
                // Saved tables that no longer exist in the database are skipped.
                foreach (var b in d.Boxes.Where(b => tables.Items.Contains(b.Table)))
                {
                    Show(b.Table, true, new Point(b.X, b.Y));
                    // Checked while quiet is true, so the handler does not rebuild the box that
                    // was just placed.
                    tables.SetItemChecked(tables.Items.IndexOf(b.Table), true);
                }
                quiet = false;
            });
        }
    }
}
