using Cymevio.Database.Main.Dialogs;

namespace Cymevio.Database.Shared.Win.XmlDB
{
    public class XmlDBConverterForm : BaseDialog
    {
        public XmlDBConverterForm() : base("XML to XmlDB Converter", false) => NotAvailable("Convert XML files into the XmlDB format.");
    }
}
