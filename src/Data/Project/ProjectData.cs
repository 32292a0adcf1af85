/*
 * Object model of a project for XmlSerializer. ProjectData holds the name and a tree of items, in
 * which folders nest further items while files and connections are leaves. The XmlInclude list on
 * the base class lets the serializer write and read each derived type in these lists. ItemType
 * reports each item's kind without a type check.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Xml.Serialization;
using Cymevio.Database.Main.Data.Project.SQL;
using Cymevio.Framework.Data;

namespace Cymevio.Database.Main.Data.Project
{
    public enum ProjectItemType { Folder, File, Connection }

    // SubItems is the persisted tree; the other lists are filled and merged at load time.
    public class ProjectData
    {
        public string ProjectName { get; set; } = "";
        [XmlIgnore] public string ProjectFullPath { get; set; } = "";
        [XmlIgnore] public bool IsChanged { get; set; }
        [XmlIgnore] public ObservableCollection<ConnectionData> Connections { get; set; } = new ObservableCollection<ConnectionData>();
        [XmlIgnore] public List<BaseProjectItem> Items { get; set; } = new List<BaseProjectItem>();
        [XmlIgnore] public List<BaseProjectItem> Folders { get; set; } = new List<BaseProjectItem>();
        public List<BaseProjectItem> SubItems { get; set; } = new List<BaseProjectItem>();
    }

    [XmlInclude(typeof(FolderData)), XmlInclude(typeof(FileData)), XmlInclude(typeof(SQLFileData)), XmlInclude(typeof(ConnectionData))]
    public abstract class BaseProjectItem
    {
        public abstract ProjectItemType ItemType { get; }
    }

    public class FolderData : BaseProjectItem
    {
        public override ProjectItemType ItemType
        {
            get { return ProjectItemType.Folder; }
        }
        public string FolderName { get; set; } = "";
        /// <summary>
        /// Nested items of this folder, serialised recursively like the project's own SubItems.
        /// </summary>
        public List<BaseProjectItem> SubItems { get; set; } = new List<BaseProjectItem>();
    }

    public class FileData : BaseProjectItem
    {
        public override ProjectItemType ItemType
        {
            get { return ProjectItemType.File; }
        }
        public string FileName { get; set; } = "";
        public string FullPath { get; set; } = "";
    }
}
