/*
 * Every backup step works on file names. Prefix turns the provider's host information and the
 * current database name into a safe file-name start. Reload lists only the files in Folder that
 * begin with that prefix. Backup appends a timestamp and the provider's extension, and Delete and
 * Restore rebuild the full path from the row's Name. After a file is written or removed the list
 * is read again, and after a restore the provider's table list is read again.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using Cymevio.Database.Provider;
using Cymevio.Database.Provider.Data;
using Cymevio.Framework.Services;

namespace Cymevio.Database.Main.Controls
{
    // The backups of the current database in ApplicationManager.BackupPath, named after its host and name and the time taken;
    // makes one, puts the database back from one, deletes one.
    public class BackupManagerControl : CommonObjectManager
    {
        public BackupManagerControl() : base("Backup file", "Date", "Size")
        {
            // The base constructor adds a Properties item, which this tab removes; First throws if
            // no toolbar item has that text.
            toolBar.Items.Remove(toolBar.Items.Cast<ToolStripItem>().First(i => i.Text == "Properties"));
            AddAction("Backup", Backup);
            AddAction("Restore", Restore);
            AddAction("Delete", o => {
                if (ims.ShowQuestionDialog("Do you really want to delete the backup '" + o.Name + "'?") != DialogResult.Yes)
                    return;
                File.Delete(FilePath(o));
                Reload();
            });
        }

        public override void InitEditor(DatabaseProvider provider, Form parentForm, IFrameworkServiceProvider ifsp, object hint)
        {
            base.InitEditor(provider, parentForm, ifsp, hint);
            Try(Reload);
        }

        private string Prefix
        {
            // Every character that is not a word character, a dot or a hyphen becomes an
            // underscore, e.g. host text "db:5432" and database "shop" give "db_5432_shop_".
            get { return Regex.Replace(provider.GetHostInformation() + "_" + provider.CurrentDatabaseName, @"[^\w.-]", "_") + "_"; }
        }

        // The folder is written with backslashes, which SQLite's own file access takes literally elsewhere.
        private static string Folder
        {
            get { return ApplicationManager.BackupPath.Replace('\\', Path.DirectorySeparatorChar); }
        }

        private static string FilePath(DbObject o)
        {
            return Path.Combine(Folder, o.Name);
        }

        protected override void Reload()
        {
            // Creating the folder when it is missing keeps GetFiles from throwing when no backup
            // exists yet.
            Directory.CreateDirectory(Folder);
            // Sorting full paths in descending text order puts the newest backup first, because
            // the yyyyMMdd_HHmmss_fff stamp after the shared prefix sorts as text in time order.
            FillItems(Directory.GetFiles(Folder, Prefix + "*").OrderByDescending(f => f).Select(f => new DbObject { Name = Path.GetFileName(f), DbObjectType = DbObjectType.File }));
        }

        protected override string[] Cells(DbObject o)
        {
            var fi = new FileInfo(FilePath(o));
            // The size is shown in kilobytes with one decimal, e.g. 1536 bytes shows as "1.5 KB".
            return new[] { o.Name, fi.LastWriteTime.ToString("g"), (fi.Length / 1024.0).ToString("N1") + " KB" };
        }

        protected override void Open(DbObject o)
        {
        }

        private void Backup()
        {
            Cursor.Current = Cursors.WaitCursor;
            // The milliseconds in the stamp give two backups taken within the same second
            // different names.
            provider.Backup(Path.Combine(Folder, Prefix + DateTime.Now.ToString("yyyyMMdd_HHmmss_fff") + provider.BackupExtension));
            Reload();
        }

        private void Restore(DbObject o)
        {
            if (ims.ShowQuestionDialog("Restore the database from '" + o.Name + "'? Its present tables and rows are replaced.") != DialogResult.Yes)
                return;
            Cursor.Current = Cursors.WaitCursor;
            provider.Restore(FilePath(o));
            // The table list is loaded again after the restore, because the restored tables can
            // differ from those listed before.
            provider.LoadTableList(true);
            ims.ShowInfoDialog("The database was restored from '" + o.Name + "'.");
        }
    }
}
