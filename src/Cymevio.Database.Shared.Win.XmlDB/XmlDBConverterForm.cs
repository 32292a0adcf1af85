using System.Data;
using System.IO;
using System.Windows.Forms;
using Cymevio.Database.Main.Dialogs;

namespace Cymevio.Database.Shared.Win.XmlDB
{
    // Turns a plain XML file into an XmlDB file: the data with the schema inferred from it, which Open Db opens as a database.
    public class XmlDBConverterForm : TransferDialog
    {
        private readonly TextBox source, target;

        public XmlDBConverterForm() : base("XML to XmlDB Converter", null, null)
        {
            source = FileField("XML file", "XML File (*.xml)|*.xml|All files (*.*)|*.*", 0);
            target = FileField("XmlDB file", "XmlDB File (*.xml)|*.xml", 1);
            source.TextChanged += (s, e) => target.Text = Path.ChangeExtension(source.Text, ".xmldb.xml");
        }

        protected override bool Commit()
        {
            var ds = new DataSet();
            ds.ReadXml(Need(source), XmlReadMode.InferSchema);
            ds.WriteXml(Need(target), XmlWriteMode.WriteSchema);
            MessageBox.Show(this, ds.Tables.Count + " table(s) written to " + target.Text + ".", Text);
            return true;
        }
    }
}
