/*
 * Keeps the current project as a zip archive whose "data" entry holds the serialized, encrypted
 * ProjectData, and stores user files in per-category folders of the same archive. Stored files are
 * named with a prefix built from the connection name and the current database, so listing a folder
 * returns only the current connection's files with that prefix removed. Those listings are cached
 * per category until a refresh is asked for, the list is empty, or the cache is cleared. Creating,
 * reading and saving all work on the static CurrentProject, and the main frame's server and
 * project controls are rebuilt from it after a new project or a successful load. A changed project
 * is offered for saving before a new one replaces it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using Cymevio.Common.Framework;
using Cymevio.Common.IO;
using Cymevio.Database.Logic.Win;
using Cymevio.Database.Main.Data.Project;
using Cymevio.Database.Provider.Data;
using Cymevio.Database.Query.Editor;
using Cymevio.Database.Shared.Win.Search;
using Cymevio.Framework.Compress;
using Cymevio.Framework.Services;
using DevComponents.DotNetBar;

namespace Cymevio.Database.Main.Logic
{
    [Serializable]
    public class ProjectManager : IDisposable
    {
        public static string DefaultProjectFile = Path.Combine(ConfigManager.ApplicationDataFolder, "Default.dmproj");

        private MainFrame mainFrame;
        private IMessageService ims;
        /// <summary>
        /// Static, so every ProjectManager and every caller of CurrentProject share one project;
        /// each new instance replaces it with an empty ProjectData.
        /// </summary>
        private static ProjectData currentProject;
        private bool disposed = false;
        /// <summary>
        /// SaveProject and ReadProject both use this key, so the two must agree for a saved project
        /// to be read back.
        /// </summary>
        private string projectFileKey = "<PROJECT_FILE_KEY>";

        private RijndaelHelper encHelper = RijndaelHelper.Create();
        /// <summary>
        /// Cache of listed files keyed by category name; each list is filled by GetFiles(category)
        /// and reused until a refresh, an empty list or CleanFiles.
        /// </summary>
        private Dictionary<string, DbObjectCollection<DbObject>> dboDicList = new Dictionary<string, DbObjectCollection<DbObject>>();

        public ProjectManager(MainFrame mainFrame, IMessageService ims)
        {
            currentProject = new ProjectData();
            this.mainFrame = mainFrame;
            this.ims = ims;
        }

        public static ProjectData CurrentProject
        {
            get { return currentProject; }
            set { currentProject = value; }
        }

        private void Connections_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            if (e.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Add)
            {
                var newItem = e.NewItems[0];
            }
            else if (e.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Remove)
            {
                var oldItem = e.OldItems[0];
            }
        }

        #region Handle Add, Delete, Load Files of the Project

        /// <summary>
        /// Example: connection "Local", database "Shop" and file "Orders.json" give
        /// "LocalShop_Orders.json" once invalid file-name characters are removed. Loading and
        /// dropping rebuild the same name, so a file matches only while the same connection and
        /// database are current.
        /// </summary>
        private string GetStorageFileName(string fileName)
        {
            string fileNameExt = GetUniqueStorageName() + "_" + fileName;
            fileNameExt = FileUtility.RemoveInvalidChars(fileNameExt);
            return fileNameExt;
        }

        private string GetUniqueStorageName()
        {
            return FileUtility.RemoveInvalidChars(Program.Connection.ConnectionName + Program.Connection.Provider.CurrentDatabaseName);
        }

        public void StoreFile(string dirName, string fileName, System.IO.Stream fileStream)
        {
            var fileNameExt = GetStorageFileName(fileName);
            using (var ic = new IonicZip())
            {
                ic.SaveFile(CurrentProject.ProjectFullPath, fileNameExt, dirName, fileStream);
            }
        }

        public System.IO.Stream LoadFile(string dirName, string fileName)
        {
            var fileNameExt = GetStorageFileName(fileName);
            using (var ic = new IonicZip())
            {
                // Unlike StoreFile and DropFile, this call joins the folder into the entry path as
                // "folder/name".
                return ic.ExtractFile(CurrentProject.ProjectFullPath, dirName + "/" + fileNameExt, string.Empty);
            }
        }

        public void DropFile(string dirName, string fileName)
        {
            var fileNameExt = GetStorageFileName(fileName);
            using (var ic = new IonicZip())
            {
                ic.DropFile(CurrentProject.ProjectFullPath, fileNameExt, dirName);
            }
        }

        public void CleanFiles()
        {
            // Drops every cached list, so the next GetFiles(category, refresh) for any category
            // reads the archive again.
            dboDicList.Clear();
        }

        public List<DbObject> GetFiles(DbObjectCategory category, bool refresh)
        {
            // The missing entry is created first, because the one-argument overload indexes the
            // dictionary directly and would throw for an unknown category.
            if (!dboDicList.ContainsKey(category.Name)) dboDicList.Add(category.Name, new DbObjectCollection<DbObject>());
            // An empty list counts as not loaded, so a category with no stored files is read from
            // the archive again on every call.
            if (refresh || dboDicList[category.Name].Count == 0) GetFiles(category);
            return dboDicList[category.Name];
        }

        public List<DbObject> GetFiles(DbObjectCategory category)
        {
            var uniqueName = GetUniqueStorageName();
            // The category's entry must already exist. The list is cleared and refilled in place,
            // so a caller still holding it from an earlier call sees the new contents.
            var dlist = dboDicList[category.Name];
            dlist.Clear();
            using (var ic = new IonicZip())
            {
                var fileList = ic.GetFiles(CurrentProject.ProjectFullPath, category.Name);
                foreach (var item in fileList)
                {
                    try
                    {
                        // Strips the folder part up to the first '/'; with no slash, IndexOf gives
                        // -1 and the whole entry name is kept.
                        string fileNameExt = item.Substring(item.IndexOf('/') + 1);
                        string prefix = uniqueName + "_";
                        // Only files that StoreFile wrote for the current connection and database
                        // start with its prefix; the visible name is what follows the prefix.
                        if (fileNameExt.StartsWith(prefix, StringComparison.Ordinal))
                        {
                            string visibleName = fileNameExt.Substring(prefix.Length);
                            DbObject dbo = new DbObject();
                            dbo.Image = category.Image;
                            dbo.Name = visibleName;

                            // The editor type follows the category, and for scripts it follows the
                            // file extension, matched without regard to case; an unmatched
                            // category or extension leaves EditorType unset.
                            if (category.TypeName == "DbSearch")
                            {
                                dbo.EditorType = typeof(SearchControl);
                            }
                            else if (category.TypeName == "DbDiagram")
                            {
                                dbo.EditorType = typeof(EntityDesigner);
                            }
                            else if (category.TypeName == "DbBulkEdit")
                            {
                                dbo.EditorType = typeof(BulkEditControl);
                            }
                            else if (category.TypeName == "DbScript")
                            {
                                if (dbo.Name.EndsWith(".sql", StringComparison.OrdinalIgnoreCase))
                                {
                                    dbo.EditorType = typeof(SqlQueryControl);
                                }
                                else if (dbo.Name.EndsWith(".json", StringComparison.OrdinalIgnoreCase))
                                {
                                    dbo.EditorType = typeof(JsonQueryControl);
                                }
                                else if (dbo.Name.EndsWith(".lefcs", StringComparison.OrdinalIgnoreCase))
                                {
                                    dbo.EditorType = typeof(LinqToEFQueryControl);
                                }
                                else if (dbo.Name.EndsWith(".ldscs", StringComparison.OrdinalIgnoreCase))
                                {
                                    dbo.EditorType = typeof(LinqToDSQueryControl);
                                }
                                else if (dbo.Name.EndsWith(".lmoncs", StringComparison.OrdinalIgnoreCase))
                                {
                                    dbo.EditorType = typeof(LinqToMongoDBControl);
                                }
                            }

                            dbo.ParentCategory = category;
                            dbo.DbObjectType = category.DbObjectType;
                            dbo.Catalog = Program.Connection.Provider.CurrentDatabaseName;
                            dlist.Add(dbo);
                        }
                    }
                    catch (Exception)
                    {
                    }
                }
            }
            return dlist;
        }

        /// <summary>
        /// Returns the visible names of the folder's files that were stored under the current
        /// connection and database; nothing is cached.
        /// </summary>
        public List<string> GetFiles(string folder, string ext)
        {
            var uniqueName = GetUniqueStorageName();
            var nameList = new List<string>();
            using (var ic = new IonicZip())
            {
                var fileList = ic.GetFiles(CurrentProject.ProjectFullPath, folder);
                foreach (var item in fileList)
                {
                    try
                    {
                        string fileNameExt = item.Substring(item.IndexOf('/') + 1);
                        // As above: the prefix StoreFile writes, then the visible name.
                        string prefix = uniqueName + "_";
                        if (fileNameExt.StartsWith(prefix, StringComparison.Ordinal))
                        {
                            nameList.Add(fileNameExt.Substring(prefix.Length));
                        }
                    }
                    catch (Exception)
                    {
                    }
                }
            }
            return nameList;
        }

        /// <summary>
        /// Get a new file name if there exist a file with the same name
        /// </summary>
        /// <param name="fileNameNoExt">File name without extension</param>
        /// <param name="folder">File folder</param>
        /// <param name="ext">File extension</param>
        /// <returns>Unique file name</returns>
        /// Example usage: GetUniqueFileName("Test1", "Diagrams", ".nedgm")
        public string GetUniqueFileName(string fileNameNoExt, string folder, string ext)
        {
            // Numbering always starts at 1, even when the bare name is free. With "Test1.nedgm"
            // and "Test2.nedgm" stored, GetUniqueFileName("Test", "Diagrams", ".nedgm") tries 1
            // and then 2, and returns "Test3.nedgm".
            string tryFileName = fileNameNoExt + "1" + ext;
            var fileList = GetFiles(folder, ext);
            int fileNameSuffix = 1;
            while (fileList.Contains(tryFileName))
            {
                fileNameSuffix++;
                tryFileName = fileNameNoExt + fileNameSuffix + ext;
            }
            return tryFileName;
        }

        #endregion

        public void CreateNewProject(string projectFile)
        {
            // Only Cancel stops here: Yes saves the old project inside CheckProjectStatus, and No
            // discards its changes.
            if (currentProject != null && currentProject.IsChanged)
            {
                if (CheckProjectStatus() == DialogResult.Cancel)
                    return;
            }

            CurrentProject = new ProjectData();
            CurrentProject.ProjectFullPath = projectFile;
            CurrentProject.ProjectName = "Default";
            // The server and project controls are reset and shown the new project, then
            // SaveProject writes it at once so the archive exists at the given path.
            mainFrame.serverControl.CreateNewProject();
            mainFrame.projectControl.PopulateProject(CurrentProject);
            SaveProject();
        }

        public bool ReadProject(string projectFile)
        {
            bool result = true;
            // The project control's shield flag stays raised for the whole load and is lowered
            // just before the result is returned.
            mainFrame.projectControl.projectOpenShield = true;

            if (File.Exists(projectFile))
            {
                try
                {
                    using (IonicZip ic = new IonicZip())
                    {
                        var memStream = ic.ExtractFile(projectFile, "data", string.Empty);
                        // The "data" entry holds the encrypted project. The path is then set to
                        // the file actually opened, and only a successful read is added to the
                        // recent-files list.
                        CurrentProject = encHelper.DeserializeAndDecryptFile<ProjectData>(memStream, projectFileKey);
                        CurrentProject.ProjectFullPath = projectFile;
                        Program.appSettings.ProjectSettings.NoteRecentFiles(projectFile);
                    }
                }
                catch (Exception)
                {
                    ims.ShowErrorDialog("Could not open the project file or it is not a project file.");
                    // On an unreadable or foreign file the current project becomes an empty
                    // ProjectData, and the controls are not rebuilt.
                    CurrentProject = new ProjectData();
                    result = false;
                }

                if (result)
                {
                    mainFrame.serverControl.CreateNewProject();
                    mainFrame.projectControl.PopulateProject(CurrentProject);
                }
            }
            else
            {
                // A missing file leaves CurrentProject and the controls as they were.
                ims.ShowWarningDialog("Coould not find the project file:" + projectFile);
                result = false;
            }
            mainFrame.projectControl.projectOpenShield = false;
            return result;
        }

        public void SaveProject()
        {
            // A project without a path is not written. With a path, any error is shown to the user
            // rather than thrown.
            if (CurrentProject.ProjectFullPath.Length > 0)
            {
                try
                {
                    using (MemoryStream memStream = new MemoryStream())
                    {
                        encHelper.SerializeAndEncryptFile(CurrentProject, memStream, projectFileKey);
                        // Rewinds to the start after writing, so the zip entry is read from the
                        // first byte rather than from the end of the stream.
                        memStream.Seek(0, SeekOrigin.Begin);
                        using (IonicZip ic = new IonicZip())
                        {
                            // An empty folder puts the "data" entry at the archive root, beside
                            // the category folders that StoreFile writes.
                            ic.SaveFile(CurrentProject.ProjectFullPath, "data", string.Empty, memStream);
                        }
                    }
                }
                catch (Exception ex)
                {
                    ims.ShowErrorDialog(ex);
                }
            }
        }

        public void SaveProject(string newFileName)
        {
            // An empty name keeps the current path and makes this a plain save; otherwise the
            // project is saved to the new file and points at it from then on.
            if (newFileName.Length != 0)
            {
                CurrentProject.ProjectFullPath = newFileName;
            }
            SaveProject();
        }

        public DialogResult CheckProjectStatus()
        {
            // Returns None when nothing changed, so callers stop only on Cancel. Yes saves before
            // returning, and No returns without saving.
            DialogResult dlgr = DialogResult.None;
            if (currentProject.IsChanged)
            {
                dlgr  = MessageBoxEx.Show("Project file was modified. Do you want to save current project?",
                    "Save Project", MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question);

                if (dlgr == DialogResult.Yes)
                {
                    SaveProject();
                }
            }
            return dlgr;
        }

        public void Dispose()
        {
            if (disposed)
                return;
            disposed = true;
        }
    }
}
