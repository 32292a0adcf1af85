/*
 * Builds a BasePropertyContainer for a PropertyGrid from a DbObject's properties row. Each column
 * of the row becomes a read-only property under the category proType, and for tables each row of
 * the provider's column info adds one more under "Columns". The nested descriptor keeps its value
 * and ignores writes, so the grid shows values but never changes them.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using Cymevio.Database.Provider;
using Cymevio.Database.Provider.Data;

namespace Cymevio.Database.Logic.Property
{
    // Builds a read-only property container for a database object from its properties row (tables also list their columns).
    public class ObjectPropertyManager
    {
        public BasePropertyContainer GetPropertyContainer(DatabaseProvider provider, string proType, object obj, string name)
        {
            DbObject dbObject = obj as DbObject;
            DataRow row = dbObject == null || dbObject.Properties == null ? null : dbObject.Properties.Data;
            // The result is null when obj is not a DbObject or has no properties row.
            if (row == null)
                return null;
            var pc = new BasePropertyContainer();
            foreach (DataColumn c in row.Table.Columns)
                pc.Add(proType, c.ColumnName, row[c]);
            if (proType == "Table" && provider != null)
            {
                DataTable cols = provider.GetTableColumnInfo(name);
                // The first field of each info row names the property, and its other non-null
                // fields become "field=value" pairs: a row "id", "INTEGER", 1 under the columns
                // name, type, pk reads "type=INTEGER, pk=1".
                foreach (DataRow r in cols.Rows)
                    pc.Add("Columns", Convert.ToString(r[0]), string.Join(", ", cols.Columns.Cast<DataColumn>().Skip(1).Where(c => !(r[c] is DBNull)).Select(c => c.ColumnName + "=" + r[c])));
            }
            return pc;
        }
    }

    // Shown in a PropertyGrid: each stored value appears as a read-only property in its category.
    public class BasePropertyContainer : CustomTypeDescriptor
    {
        private readonly List<PropertyDescriptor> items = new List<PropertyDescriptor>();

        internal void Add(string category, string name, object value)
        {
            // DBNull is stored as null, for which PropertyType reports string.
            items.Add(new ValueDescriptor(category, name, value is DBNull ? null : value));
        }

        public override PropertyDescriptorCollection GetProperties()
        {
            // A new read-only collection is built from the list on each call.
            return new PropertyDescriptorCollection(items.ToArray(), true);
        }

        public override PropertyDescriptorCollection GetProperties(Attribute[] attributes)
        {
            // The attribute filter is ignored, so every property is returned whatever the grid
            // asks for.
            return GetProperties();
        }

        public override object GetPropertyOwner(PropertyDescriptor pd)
        {
            // The container owns every descriptor, and GetValue ignores whichever component it is
            // given.
            return this;
        }

        private class ValueDescriptor : PropertyDescriptor
        {
            private readonly object value;

            public ValueDescriptor(string category, string name, object value)
                : base(name, new Attribute[] { new CategoryAttribute(category), new ReadOnlyAttribute(true) })
            {
                this.value = value;
            }

            public override Type ComponentType
            {
                get { return typeof(BasePropertyContainer); }
            }

            public override bool IsReadOnly
            {
                get { return true; }
            }

            public override Type PropertyType
            {
                get { return value == null ? typeof(string) : value.GetType(); }
            }

            public override bool CanResetValue(object component)
            {
                return false;
            }

            public override object GetValue(object component)
            {
                return value;
            }

            public override void ResetValue(object component) { }
            /// <summary>
            /// Both do nothing, in line with IsReadOnly and CanResetValue.
            /// </summary>
            public override void SetValue(object component, object value) { }

            public override bool ShouldSerializeValue(object component)
            {
                return false;
            }
        }
    }
}
