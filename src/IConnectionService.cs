using Cymevio.Database.Main.Data.Project;
using Cymevio.Framework.Data;
using System.Windows.Forms;

namespace Cymevio.Database.Main
{
    /// <summary>
    /// Contract for the stored connections of the open project, which is held here separately from
    /// the project service.
    /// </summary>
    public interface IConnectionService
    {

        /// <summary>
        /// Path of the project file the current project is saved to.
        /// </summary>
        string ProjectFilePath { get; set; }

        /// <summary>
        /// Project whose connections are added, edited and removed.
        /// </summary>
        ProjectData ProjectCurrent { get; set; }


        /// <summary>
        /// Saves all project to file.
        /// </summary>
        void SaveProject();

        /// <summary>
        /// Removes the selected connection string.
        /// </summary>
        /// <param name="data"></param>
        void RemoveConnection(ConnectionData data);

        /// <summary>
        /// New a connection string.
        /// </summary>
        /// <param name="parent"></param>
        void AddConnection(Control parent);

        /// <summary>
        /// Edit the selected connection string.
        /// </summary>
        /// <param name="parent"></param>
        /// <param name="data"></param>
        void EditConnection(Control parent, ConnectionData data);

    }
}
