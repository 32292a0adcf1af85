using System.Collections.Generic;
using System.Windows.Forms;
using Cymevio.Common.Framework.Services;
using Cymevio.Database.Main.Data.Project;
using Cymevio.Database.Provider.Data;

namespace Cymevio.Database.Main.Service
{
    /// <summary>
    /// Project contract for browsing database objects, connecting and managing project files, on
    /// top of the storage contract it extends.
    /// </summary>
    public interface IProjectService : IProjectStorageService
    {
        /// <summary>
        /// Gets/Sets the current project.
        /// </summary>
        ProjectData ProjectCurrent { get; set; }


        /// <summary>
        /// Populates the database objects of a category.
        /// </summary>
        /// <param name="category"></param>
        /// <param name="parent"></param>
        /// <param name="refresh"></param>
        void PopulateDbObjects(DbObjectCategory category, DbObject parent, bool refresh);

        /// <summary>
        /// Changes the current database.
        /// </summary>
        /// <param name="dbName"></param>
        void ChangeDatabase(string dbName);

        /// <summary>
        /// Gets the object items from the project.
        /// </summary>
        /// <param name="category"></param>
        /// <param name="refresh"></param>
        /// <returns></returns>
        List<DbObject> GetItemsFromProject(DbObjectCategory category, bool refresh);


        /// <summary>
        /// Gets the current project tree names list.
        /// </summary>
        /// <returns></returns>
        List<DbObjectCategory> GetProjectNames();


        /// <summary>
        /// Disconnect database.
        /// </summary>
        void Disconnect();

        /// <summary>
        /// Refreshes the current project connection or reloads the tree list.
        /// </summary>
        void RefreshList();

        /// <summary>
        /// Opens a SQL file.
        /// </summary>
        /// <param name="fileName"></param>
        void OpenSQLFile(string fileName);




        #region Connect
        /// <summary>
        /// Connect current database.
        /// </summary>
        /// <returns></returns>
        bool Connect();

        /// <summary>
        /// Connects a database connection.
        /// </summary>
        /// <param name="cd"></param>
        /// <returns></returns>
        bool Connect(Cymevio.Framework.Data.ConnectionData cd);

        #endregion

        #region Project


        /// <summary>
        /// Opens a default project.
        /// </summary>
        /// <returns></returns>
        bool NewProject();

        /// <summary>
        /// Open project.
        /// </summary>
        void OpenProject();

        /// <summary>
        /// Opens the specific project
        /// </summary>
        /// <param name="filePath"></param>
        /// <returns></returns>
        bool OpenProject(string filePath);

        /// <summary>
        /// Edits the current project.
        /// </summary>
        void EditProject();

        /// <summary>
        /// Saves the project.
        /// </summary>
        void SaveProject();

        /// <summary>
        /// Saves as the current project.
        /// </summary>
        void SaveAsProject();
        #endregion


        /// <summary>
        /// Shows the object properties.
        /// </summary>
        void ShowProperties(object obj);


        /// <summary>
        /// Gets information about the changes.
        /// </summary>
        /// <param name="isChanged"></param>
        void ProjectChanged(bool isChanged);
    }
}
