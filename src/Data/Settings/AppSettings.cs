/*
 * Settings the application keeps between sessions. AppSettings groups one object per area, and
 * XmlSerializer only overwrites the properties present in the XML, so any missing element keeps
 * its initial value. GeneralSettings holds window size, layout, style, folder and paging choices,
 * ProjectSettings the recent-file list, and the smaller classes the options of the data view and
 * the export dialogs.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Xml.Serialization;
using Cymevio.Common.Framework.Settings;
using DevComponents.DotNetBar;

namespace Cymevio.Database.Main.Data.Settings
{
    // Saved as XML by ConfigManager; every part is created, so a fresh install reads defaults.
    public class AppSettings
    {
        public GeneralSettings GeneralSettings { get; set; } = new GeneralSettings();
        public ProjectSettings ProjectSettings { get; set; } = new ProjectSettings();
        public VisualizerSettings VisSettings { get; set; } = new VisualizerSettings();
        public SqlExportSettings SqlExportSettings { get; set; } = new SqlExportSettings();
        public PackageExportSettings PackageExportSettings { get; set; } = new PackageExportSettings();
        public EditorSettings EditorSettings { get; set; } = new EditorSettings();
        public List<string> LastUsedFiles { get; set; } = new List<string>();
        public string LastUsedExtension { get; set; } = "";
    }

    public class GeneralSettings
    {
        public eStyle AppStyle { get; set; } = eStyle.Office2010Silver;
        [XmlIgnore] public Color AppColor { get; set; } = Color.Empty;
        // XmlSerializer cannot write Color; 0 stands for Color.Empty.
        public int AppColorArgb
        {
            // E.g. opaque red is stored as -65536 (0xFFFF0000 read as a signed int) and reads back
            // as the same colour.
            get { return AppColor.IsEmpty ? 0 : AppColor.ToArgb(); }
            set { AppColor = value == 0 ? Color.Empty : Color.FromArgb(value); }
        }
        public int AppHeight { get; set; } = 768;
        public int AppWidth { get; set; } = 1024;
        public int ExplorerWidth { get; set; } = 300;
        public string DockStyle { get; set; } = "Right";
        public int NumberOfTablesToLoadSchema { get; set; } = 100;
        public int SqlPagingCount { get; set; } = 100;
        public int SuperDataViewDockWidth { get; set; } = 250;
        public string StandartAppStyle { get; set; } = "";
        public string AppColorSchema { get; set; } = "Blue";
        public string TemplateFolder { get; set; } = "";
        public string CodeTemplateFolder { get; set; } = "";
        public int LastSelectedDatabaseEngine { get; set; }
        public string UpdateUrl { get; set; } = "http://127.0.0.1:8000/version.txt";
        public string SmtpHost { get; set; } = "127.0.0.1";
        public int SmtpPort { get; set; } = 25;
    }

    public class ProjectSettings
    {
        /// <summary>
        /// Ordered oldest first, because NoteRecentFiles appends.
        /// </summary>
        public List<ProjectFile> RecentFiles { get; set; } = new List<ProjectFile>();

        // The newest path goes to the end; a path already listed is moved there, never repeated.
        public void NoteRecentFiles(string path)
        {
            // Null or empty paths are ignored.
            if (string.IsNullOrEmpty(path)) return;
            // Paths compare ignoring case; e.g. noting A, then B, then A again in other casing
            // leaves B followed by the new A.
            RecentFiles.RemoveAll(f => string.Equals(f.FilePath, path, StringComparison.OrdinalIgnoreCase));
            RecentFiles.Add(new ProjectFile { FilePath = path });
        }
    }

    public class ProjectFile
    {
        public string FilePath { get; set; } = "";
    }

    // The advanced data view's side panels: the selected row's fields and the selected column's value summary.
    public class VisualizerSettings
    {
        public bool ShowRecordPanel { get; set; } = true;
        public bool ShowColumnSummary { get; set; } = true;
    }

    // The SQL export dialog's last choices.
    public class SqlExportSettings
    {
        public bool ExportSchema { get; set; } = true;
        public bool ExportData { get; set; } = true;
        public bool DropTables { get; set; }
    }

    public class PackageExportSettings
    {
        public bool IncludeData { get; set; } = true;
    }
}
