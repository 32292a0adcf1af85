/*
 * A dialog with a toolbar-less PropertyGrid that shows an object and lets nothing be changed.
 * SetObject swaps a DbObject for its catalog Properties when it has them and wraps the result in
 * ReadOnlyView. ReadOnlyView lists the wrapped object's properties as ReadOnlyDescriptors. The
 * grid hands the view to each descriptor as the component, so every descriptor reads from the
 * wrapped object it was built with and ignores any write.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using Cymevio.Database.Provider.Data;
using Cymevio.Database.Main.Dialogs;

namespace Cymevio.Database.Logic.Win
{
    // Read-only property grid of an object (a DbObject shows its Properties when it has them).
    public class PropertyForm : BaseDialog
    {
        private readonly PropertyGrid grid = new PropertyGrid() { ToolbarVisible = false };

        public PropertyForm() : base("Properties", false)
        {
            Fill(grid);
        }

        public void SetTitle(string title)
        {
            Text = title;
        }

        public void SetObject(object obj)
        {
            DbObject d = obj as DbObject;
            // DbProperties is itself a type descriptor, so the properties shown become the catalog
            // row's columns.
            if (d != null && d.Properties != null) obj = d.Properties;
            // A null object clears the grid.
            grid.SelectedObject = obj == null ? null : new ReadOnlyView(obj);
        }

        // Shows every property of the wrapped object; none can be set.
        private sealed class ReadOnlyView : CustomTypeDescriptor
        {
            private readonly object o;
            public ReadOnlyView(object o)
            {
                this.o = o;
            }
            public override string GetClassName()
            {
                return TypeDescriptor.GetClassName(o);
            }
            public override PropertyDescriptorCollection GetProperties()
            {
                return GetProperties(null);
            }
            public override PropertyDescriptorCollection GetProperties(Attribute[] a)
            {
                // TypeDescriptor.GetProperties uses the object's own descriptor when it supplies
                // one, as DbProperties does; each result is then wrapped.
                return new PropertyDescriptorCollection(TypeDescriptor.GetProperties(o, a).Cast<PropertyDescriptor>().Select(p => (PropertyDescriptor)new ReadOnlyDescriptor(p, o)).ToArray());
            }
            public override object GetPropertyOwner(PropertyDescriptor pd)
            {
                // The grid passes this view as the component, which is why ReadOnlyDescriptor
                // reads from its stored object.
                return this;
            }
        }

        private sealed class ReadOnlyDescriptor : PropertyDescriptor
        {
            private readonly PropertyDescriptor p;
            private readonly object o;
            /// <summary>
            /// base(p) takes the inner descriptor's name and attributes; the wrapped object is kept
            /// to read from.
            /// </summary>
            public ReadOnlyDescriptor(PropertyDescriptor p, object o) : base(p) { this.p = p; this.o = o; }
            public override bool IsReadOnly
            {
                get { return true; }
            }
            public override Type ComponentType
            {
                get { return p.ComponentType; }
            }
            public override Type PropertyType
            {
                get { return p.PropertyType; }
            }
            public override object GetValue(object c)
            {
                // c is the view, not the real owner, so the stored object is passed on; a
                // DbProperties column descriptor casts that argument to DbProperties.
                return p.GetValue(o);
            }
            /// <summary>
            /// Writes are dropped, and IsReadOnly true makes the grid show every value as not
            /// editable.
            /// </summary>
            public override void SetValue(object c, object v) { }
            public override bool CanResetValue(object c)
            {
                return false;
            }
            public override void ResetValue(object c) { }
            public override bool ShouldSerializeValue(object c)
            {
                return false;
            }
        }
    }
}
