/*
 * Generates C# entity classes from a chosen template file for the tables the user checks in the
 * current database. The constructor fills the template list, the namespace and folder fields, and
 * the table list. Commit reads the template once. For each table it gets the column types from the
 * database and the column definitions from the provider, expands the column lines, and writes one
 * file named after the class.
 */
using System;
using System.CodeDom;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using Microsoft.CSharp;
using Cymevio.Database.Provider;
using Cymevio.Database.Provider.Data;

namespace Cymevio.Database.Main.Dialogs
{
    // Writes one C# class per checked table from a template of the code template folder. In a template {Namespace}, {ClassName}
    // and {TableName} are replaced; a line holding {PropertyType}, {PropertyName} or {ColumnName} is repeated for every column.
    public class CodeFactoryDialog : BaseDialog
    {
        private readonly DatabaseProvider provider;
        private readonly ApplicationManager app;
        private readonly string templates;
        private readonly ComboBox template = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList };
        private readonly TextBox ns, folder;
        private readonly CheckedListBox tables = new CheckedListBox { CheckOnClick = true };

        public CodeFactoryDialog(DatabaseProvider provider, ApplicationManager app, string codeTemplateFolder) : base("Code Factory")
        {
            this.provider = provider;
            this.app = app;
            templates = codeTemplateFolder;
            Field("Template", template);
            if (Directory.Exists(templates))
                template.Items.AddRange(Directory.GetFiles(templates, "*.template").Select(Path.GetFileName).OrderBy(f => f).ToArray());
            if (template.Items.Count > 0)
                template.SelectedIndex = 0;
            ns = Edit("Namespace", "Entities");
            folder = Edit("Output folder", ApplicationManager.GetCodePath());
            ((Button)AcceptButton).Text = "Generate";
            // Browse is added after Cancel and OK, so the right-to-left row places it left of
            // them.
            AddButton("Browse...", DialogResult.None, (s, e) => {
                using (var d = new FolderBrowserDialog { SelectedPath = folder.Text })
                    if (d.ShowDialog(this) == DialogResult.OK) folder.Text = d.SelectedPath;
            });
            Fill(tables);
            provider.LoadTableList(false);
            tables.Items.AddRange(provider.CurrentDatabase[DbObjectType.Table].ToArray());
        }

        private static string Ident(string s)
        {
            // Each character that is not a letter, digit or underscore becomes an underscore. A
            // leading digit gets an underscore in front; otherwise the first character is
            // upper-cased. So "order-items" gives "Order_items" and "3d view" gives "_3d_view".
            s = Regex.Replace(s, @"\W", "_");
            return char.IsDigit(s[0]) ? "_" + s : char.ToUpperInvariant(s[0]) + s.Substring(1);
        }

        protected override bool Commit()
        {
            var chosen = tables.CheckedItems.Cast<DbTable>().ToList();
            if (chosen.Count == 0 || template.SelectedItem == null)
                throw new InvalidOperationException("Choose a template and the tables.");
            // Line endings are normalised to \n so the split below works on either style. The
            // lines are rejoined with the platform newline.
            string text = File.ReadAllText(Path.Combine(templates, template.Text)).Replace("\r\n", "\n");
            Directory.CreateDirectory(folder.Text);
            var code = new CSharpCodeProvider();
            foreach (var t in chosen)
            {
                // Property types are the .NET types the database reads the columns as.
                var types = provider.ExecuteQuery("SELECT * FROM (" + provider.GetSelectCmd(t.Name, t) + ") q WHERE 1 = 0").Columns;
                // The query above, wrapped in WHERE 1 = 0, returns no rows, only the result
                // columns with their types. The definitions here supply the names and the nullable
                // and key flags.
                var cols = provider.GetColumnDefs(t.Name);
                var lines = text.Split('\n').SelectMany(l => !Regex.IsMatch(l, @"\{(PropertyType|PropertyName|ColumnName)\}") ? new[] { l } : cols.Select(c => {
                    var column = types[c.Name];
                    Type type = (column == null ? null : column.DataType) ?? typeof(object);
                    // GetTypeOutput writes the C# keyword for a type, such as int for
                    // System.Int32. A nullable value-type column that is not a primary key gets ?,
                    // giving int?, while string or object stay unchanged.
                    return l.Replace("{PropertyType}", code.GetTypeOutput(new CodeTypeReference(type)) + (type.IsValueType && c.Nullable && !c.PrimaryKey ? "?" : ""))
                        .Replace("{PropertyName}", Ident(c.Name)).Replace("{ColumnName}", c.Name);
                }));
                // The table placeholders are replaced after joining, so they also work inside the
                // repeated column lines. A file of the same name is overwritten.
                File.WriteAllText(Path.Combine(folder.Text, Ident(t.Name) + ".cs"),
                    string.Join(Environment.NewLine, lines).Replace("{Namespace}", ns.Text).Replace("{ClassName}", Ident(t.Name)).Replace("{TableName}", t.Name));
            }
            app.ShowInfoDialog(chosen.Count + " class(es) written to " + folder.Text + ".");
            return true;
        }
    }
}
