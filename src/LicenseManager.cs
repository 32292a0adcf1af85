using IntelliLock.Licensing;
using System.Windows.Forms;
using System.Security.Cryptography;
using System.Xml.Serialization;

namespace Cymevio.Database.Main
{
    public enum LicenseStatus
    {
        /// <summary>
        /// Values are explicit, so code that stores or compares the number keeps working if members
        /// are reordered.
        /// </summary>
        Licensed = 0,
        TrialMode = 1,
        TrialModeFinished = 2
    }

    /// <summary>
    /// Feature areas of the tool, each usable as a single key when checking what is available.
    /// </summary>
    public enum Support
    {
        Database,
        Reports,
        UserManagement,
        Table,
        Procedure,
        View,
        Maintenance,
        Paging,
        DataEdit,
        SQLQuery,
        QueryBuilder,
        PackGo,
        Relations,
        Search,
        ExportData,
        ImportData,
        XmlImport,
        Csv,
        CodeFactory,
        RelationalDB,
        NoRelationDB,
        LINQEntitiy
    }
}
