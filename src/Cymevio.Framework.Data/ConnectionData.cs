/*
 * Describes one database connection in a project for XML storage. The XmlIgnore members hold the
 * live provider, connection state and icon; they are not written, so after loading they start
 * unset, except Image, which falls back to a shared icon.
 */
using System.Drawing;
using System.Xml.Serialization;
using Cymevio.Database.Main;
using Cymevio.Database.Main.Data.Project;
using Cymevio.Database.Provider;

namespace Cymevio.Framework.Data
{
    public class ConnectionData : BaseProjectItem
    {
        private Image image;

        public override ProjectItemType ItemType
        {
            get { return ProjectItemType.Connection; }
        }
        public string ConnectionName { get; set; } = "";
        public string ConnectionString { get; set; } = "";
        public string DatabaseFile { get; set; } = "";
        public ProviderType ProviderType { get; set; }
        public ProviderType WcfProviderType { get; set; }
        public string DefaultDatabase { get; set; } = "";
        public bool UseSSH { get; set; }
        // "host|..." : the text before the first '|' is the SSH host.
        public string SSHConnectionString { get; set; } = "";
        public string HostName { get; set; } = "";
        [XmlIgnore] public DatabaseProvider Provider { get; set; }
        [XmlIgnore] public bool IsConnected { get; set; }
        [XmlIgnore] public Image Image
        {
            // With no image assigned, the shared connect16 resource is returned.
            get { return image ?? Resources.connect16; }
            set { image = value; }
        }

        public string GetConnectionName(object hostInfo)
        {
            // A null hostInfo, or one whose text is empty, gives just the name; e.g. name "Sales"
            // and host "db1" give "Sales (db1)".
            string host = hostInfo == null ? null : hostInfo.ToString();
            return string.IsNullOrEmpty(host) ? ConnectionName : ConnectionName + " (" + host + ")";
        }
    }
}
