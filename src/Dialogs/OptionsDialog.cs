/*
 * Each general setting is read by reflection into a control named after its property and recorded
 * in edits, and Commit walks that list in reverse, parsing each control back into the property.
 * The two export-settings objects are edited only as XML-cloned copies in property grids. Commit
 * copies them back property by property, so the live objects keep their identity. Restyling and
 * moving the explorer follow, and saving the settings file is the last step.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using System.Xml.Serialization;
using DevComponents.DotNetBar;
using Cymevio.Database.Main.Data.Settings;
using Cymevio.Database.Main.Logic;

namespace Cymevio.Database.Main.Dialogs
{
    // Edits the settings the program reads; each field control is named after its GeneralSettings property.
    // OK writes them back, saves the settings file and applies style and explorer side at once; Cancel changes nothing.
    public class OptionsDialog : BaseDialog
    {
        /// <summary>
        /// The shared settings instance; Commit writes straight into it.
        /// </summary>
        private readonly AppSettings app = Program.appSettings;
        /// <summary>
        /// Controls in Bind order; Commit finds each one's property by its Name.
        /// </summary>
        private readonly List<Control> edits = new List<Control>();
        /// <summary>
        /// Index 0 is the SQL export copy and index 1 the package export copy, matched by position
        /// with the tab titles and with the live objects in Commit.
        /// </summary>
        private readonly object[] copies;

        public OptionsDialog() : base("Options")
        {
            ClientSize = new System.Drawing.Size(560, 520);
            Num("Rows per page", nameof(GeneralSettings.SqlPagingCount));
            Num("Tables to load schema", nameof(GeneralSettings.NumberOfTablesToLoadSchema));
            Bind("Template folder", nameof(GeneralSettings.TemplateFolder), new TextBox());
            Bind("Code template folder", nameof(GeneralSettings.CodeTemplateFolder), new TextBox());
            ComboBox style = Choice(Enum.GetNames(typeof(eStyle)));
            Bind("Application style", nameof(GeneralSettings.AppStyle), style);
            // Runs after Bind, so the combo shows the style actually in use rather than the stored
            // one.
            style.SelectedItem = StyleManager.Style.ToString();
            Bind("Explorer side", nameof(GeneralSettings.DockStyle), Choice("Left", "Right"));
            Num("Explorer width", nameof(GeneralSettings.ExplorerWidth));
            Num("Data view dock width", nameof(GeneralSettings.SuperDataViewDockWidth));
            Bind("Update address", nameof(GeneralSettings.UpdateUrl), new TextBox());
            Bind("SMTP host", nameof(GeneralSettings.SmtpHost), new TextBox());
            Num("SMTP port", nameof(GeneralSettings.SmtpPort));
            // The grids edit these clones, so closing without Commit leaves the live export
            // settings unchanged.
            copies = new[] { Clone(app.SqlExportSettings), Clone(app.PackageExportSettings) };
            var tabs = Fill(new TabControl());
            string[] titles = { "SQL export", "Package export" };
            for (int i = 0; i < copies.Length; i++)
            {
                var page = new TabPage(titles[i]);
                page.Controls.Add(new PropertyGrid { Dock = DockStyle.Fill, SelectedObject = copies[i], ToolbarVisible = false });
                tabs.TabPages.Add(page);
            }
        }

        private static ComboBox Choice(params string[] items)
        {
            // DropDownList limits Text to one of the items or empty, which Commit parses back.
            var c = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList };
            c.Items.AddRange(items);
            return c;
        }

        private void Num(string label, string prop)
        {
            // Minimum stays at the default 0, so the range is 0 to 1,000,000.
            Bind(label, prop, new NumericUpDown { Maximum = 1000000 });
        }

        private void Bind(string label, string prop, Control c)
        {
            // This name is the only link Commit uses to find the property again.
            c.Name = prop;
            // The property is looked up by the nameof string passed in, so renaming a property
            // keeps the lookup in step.
            object v = typeof(GeneralSettings).GetProperty(prop).GetValue(app.GeneralSettings);
            var n = c as NumericUpDown;
            var b = c as ComboBox;
            // Numeric properties are read as int, and negative values are shown as 0.
            if (n != null) n.Value = Math.Max(0, (int)v);
            else if (b != null) b.SelectedItem = v.ToString();
            else c.Text = v == null ? null : v.ToString();
            // Field returns the control it places, which is recorded for Commit.
            edits.Add(Field(label, c));
        }

        private static object Clone(object o)
        {
            // The XML round trip gives a deep copy of the public read/write members, so the type
            // must be XML-serializable.
            var xs = new XmlSerializer(o.GetType());
            using (var ms = new MemoryStream())
            {
                xs.Serialize(ms, o);
                // The stream is rewound so deserialization reads what was just written.
                ms.Position = 0;
                return xs.Deserialize(ms);
            }
        }

        protected override bool Commit()
        {
            var g = app.GeneralSettings;
            foreach (var c in edits)
            {
                var p = typeof(GeneralSettings).GetProperty(c.Name);
                var n = c as NumericUpDown;
                // The decimal value is cut to an int and turned into text, so 250.0 becomes "250".
                string text = n != null ? ((int)n.Value).ToString() : c.Text;
                // Enum properties are parsed by name, such as the style combo's text; others go
                // through ChangeType, such as "587" into the int SMTP port.
                p.SetValue(g, p.PropertyType.IsEnum ? Enum.Parse(p.PropertyType, text) : Convert.ChangeType(text, p.PropertyType));
            }
            object[] live = { app.SqlExportSettings, app.PackageExportSettings };
            for (int i = 0; i < live.Length; i++)
                foreach (var p in live[i].GetType().GetProperties())
                    if (p.CanRead && p.CanWrite && p.GetIndexParameters().Length == 0) p.SetValue(live[i], p.GetValue(copies[i]));
            // The style is changed only when it differs, and the stored colour is passed along.
            if (StyleManager.Style != g.AppStyle) StyleManager.ChangeStyle(g.AppStyle, g.AppColor);
            // MainFrame stores the explorer's dock side and width from the control when it closes.
            Control[] sites = Owner == null ? null : Owner.Controls.Find("dockSiteRight", true);
            if (sites != null && sites.Length > 0)
            {
                // Any value other than "Right" docks the explorer on the left.
                sites[0].Dock = g.DockStyle == "Right" ? DockStyle.Right : DockStyle.Left;
                // The width is at least 300: a stored 200 is applied as 300.
                sites[0].Width = Math.Max(300, g.ExplorerWidth);
            }
            // Saving runs after every setting above has been written.
            ConfigManager.SaveSettings(app);
            return true;
        }
    }
}
