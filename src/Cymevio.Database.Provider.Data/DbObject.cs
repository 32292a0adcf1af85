/*
 * Model of the schema tree. DbObject is a node with a name, type, image, editor type, parent
 * links, catalog Properties and a list of sub-items created on first use; categories, tables,
 * views and databases derive from it. DatabaseData caches one object list per type, creating it on
 * first access. DbObjectCollection raises events on single Add and Remove. DataSelectResult
 * carries one loaded page under a new Guid, and DbProperties exposes a DataRow's columns as
 * read-only string properties.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Linq;

namespace Cymevio.Database.Provider.Data
{
    // The names are printed into SQL ("DROP " + type) and used as keys: keep them as they are.
    // The project folders (Scripts, Diagrams...) are made as File and looked for as ProjectFolder: one value.
    public enum DbObjectType { Database, Connection, Project, Folder, File, Table, Collection, View, Procedure, User, Trigger, Index, ColumnList, ProjectFolder = File }

    public class DbObject
    {
        private string displayText;
        private bool hasChildItems;
        private List<DbObject> subItems;

        public string Name { get; set; }
        public Image Image { get; set; }
        public DbObjectType DbObjectType { get; set; }
        public Type EditorType { get; set; }
        public DbObjectCategory ParentCategory { get; set; }
        public string Catalog { get; set; }
        public DbObject ParentData { get; set; }
        public DbProperties Properties { get; set; }
        public string DisplayText
        {
            // Falls back to Name while no text is set; setting null brings the fallback back.
            get { return displayText ?? Name; }
            set { displayText = value; }
        }
        public bool HasChildItems
        {
            // True when the flag was set or any sub-item exists; reading SubItems here creates the
            // empty list.
            get { return hasChildItems || SubItems.Count > 0; }
            set { hasChildItems = value; }
        }
        public List<DbObject> SubItems
        {
            get
            {
                // Created on first read, so SubItems never returns null.
                if (subItems == null) subItems = new List<DbObject>();
                return subItems;
            }
        }
        public override string ToString()
        {
            return Name;
        }
    }

    public class DbObjectCategory : DbObject
    {
        public string TypeName { get; set; }
        /// <summary>
        /// Leaves TypeName null.
        /// </summary>
        public DbObjectCategory(string name, DbObjectType type, Image img) : this(name, null, type, img) { }
        public DbObjectCategory(string name, string typeName, DbObjectType type, Image img)
        {
            Name = name; TypeName = typeName; DbObjectType = type; Image = img;
        }
    }

    public class DbTable : DbObject
    {
        public DbTable() { DbObjectType = DbObjectType.Table; }
        public string Schema { get; set; } = "";
        public string Definition { get; set; } = "";
        public DataTable Columns { get; set; }
        /// <summary>
        /// -1 marks an unknown count or size, which Count and DataSize show as empty text.
        /// </summary>
        public long CountAsNumber { get; set; } = -1;
        public long Size { get; set; } = -1;
        public string Count
        {
            // "N0" groups digits by the current culture, e.g. 1234567 gives "1,234,567" with comma
            // separators.
            get { return CountAsNumber < 0 ? "" : CountAsNumber.ToString("N0"); }
        }
        public string DataSize
        {
            // e.g. 500 gives "500 B", 1536 gives "1.5 KB" and 5000000 gives "4.8 MB"; there is no
            // larger unit, so 2 GiB shows as "2048 MB".
            get { return Size < 0 ? "" : Size < 1024 ? Size + " B" : Size < 1048576 ? (Size / 1024.0).ToString("0.#") + " KB" : (Size / 1048576.0).ToString("0.#") + " MB"; }
        }
    }

    public class DbView : DbObject
    {
        public DbView() { DbObjectType = DbObjectType.View; }
        public string Definition { get; set; } = "";
    }

    // A database with the schema objects cached on it; the indexer and DbObjects reach the same lists.
    public class DatabaseData : DbObject
    {
        public DatabaseData() { DbObjectType = DbObjectType.Database; }
        public DatabaseData(string name) : this() { Name = name; }
        public Dictionary<DbObjectType, DbObjectCollection<DbObject>> DbObjects { get; } = new Dictionary<DbObjectType, DbObjectCollection<DbObject>>();
        public DbObjectCollection<DbObject> this[DbObjectType type] {
            get {
                DbObjectCollection<DbObject> list;
                // A missing type gets an empty list stored under it, so a caller can add to it and
                // the change stays in the cache.
                if (!DbObjects.TryGetValue(type, out list)) DbObjects[type] = list = new DbObjectCollection<DbObject>();
                return list;
            }
        }
    }

    public delegate void ChangedEventHandler<T>(object sender, BaseCollectionEventArgs<T> e);

    public class BaseCollectionEventArgs<T> : EventArgs
    {
        public T Item { get; }
        public BaseCollectionEventArgs(T item) { Item = item; }
    }

    // Add and Remove raise events; AddRange/Clear (used for reloads) stay silent.
    public class DbObjectCollection<T> : List<T>
    {
        public event ChangedEventHandler<T> OnItemAdded;
        public event ChangedEventHandler<T> OnItemRemoved;
        /// <summary>
        /// These hide List methods rather than override them: calls made through a List&lt;T&gt;
        /// reference reach the base method and raise no event.
        /// </summary>
        public new void Add(T item)
        {
            base.Add(item);
            // The handler is copied to a local first, so an unsubscribe between the check and the
            // call cannot make it null.
            var handler = OnItemAdded;
            if (handler != null) handler(this, new BaseCollectionEventArgs<T>(item));
        }
        public new bool Remove(T item)
        {
            // The event is raised only when an item was actually removed.
            if (!base.Remove(item)) return false;
            var handler = OnItemRemoved;
            if (handler != null) handler(this, new BaseCollectionEventArgs<T>(item));
            return true;
        }
    }

    public class DataSelectResult
    {
        /// <summary>
        /// A new Guid per result, set once at construction.
        /// </summary>
        public Guid Id { get; } = Guid.NewGuid();
        public object Data { get; set; }
        public string Name { get; set; }
        public string Sql { get; set; }
        public int Page { get; set; }
        public int Limit { get; set; }
    }

    // Shows the catalog row of an object as read-only properties in a property grid.
    public class DbProperties : CustomTypeDescriptor
    {
        public DataRow Data { get; }
        public DbProperties(DataRow row) { Data = row; }
        public override PropertyDescriptorCollection GetProperties()
        {
            return GetProperties(null);
        }
        public override PropertyDescriptorCollection GetProperties(Attribute[] attributes)
        {
            // One descriptor per column of the row's table, in column order.
            return new PropertyDescriptorCollection(Data.Table.Columns.Cast<DataColumn>().Select(c => (PropertyDescriptor)new ColumnDescriptor(c)).ToArray());
        }
        public override object GetPropertyOwner(PropertyDescriptor pd)
        {
            return this;
        }

        private class ColumnDescriptor : PropertyDescriptor
        {
            private readonly DataColumn col;
            public ColumnDescriptor(DataColumn c) : base(c.ColumnName, null) { col = c; }
            public override Type ComponentType
            {
                get { return typeof(DbProperties); }
            }
            public override bool IsReadOnly
            {
                get { return true; }
            }
            public override Type PropertyType
            {
                // Every value is presented as a string, whatever the column's type.
                get { return typeof(string); }
            }
            public override object GetValue(object component)
            {
                // Convert.ToString shows DBNull as empty text.
                return Convert.ToString(((DbProperties)component).Data[col]);
            }
            public override bool CanResetValue(object component)
            {
                return false;
            }
            public override void ResetValue(object component) { }
            public override void SetValue(object component, object value) { }
            public override bool ShouldSerializeValue(object component)
            {
                return false;
            }
        }
    }
}
