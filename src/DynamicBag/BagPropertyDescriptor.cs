/*
 * Exposes one entry of a DynamicPropertyBag as a read-only component-model property: reads look up
 * propertyKey in the owning bag's valueStore, while resets and writes throw NotSupportedException.
 */
using System;
using System.Dynamic;
using System.ComponentModel;

namespace DynamicBag
{
    internal partial class DynamicTypeHost
    {
        public partial class DynamicPropertyBag : DynamicObject, ICustomTypeDescriptor
        {
            internal sealed partial class BagPropertyDescriptor : PropertyDescriptor
            {
              public override bool CanResetValue(Object owner) { return false; }

              public override Object GetValue(Object owner)
              {
                // The owner must be a DynamicPropertyBag; any other object makes this cast throw
                // InvalidCastException.
                DynamicPropertyBag p = (DynamicPropertyBag)owner;
                return p.valueStore.GetValue(propertyKey);
              }

              public override void ResetValue(Object owner) { throw new NotSupportedException(); }
              public override void SetValue(Object owner, Object value) { throw new NotSupportedException(); }
              /// <summary>
              /// Always true, so serializers write the value even though it can never be reset or
              /// changed.
              /// </summary>
              public override Boolean ShouldSerializeValue(Object owner) { return true; }
              public override Type ComponentType { get { return typeof(DynamicPropertyBag); } }
              public override Boolean IsReadOnly { get { return true; } }
              /// <summary>
              /// Returns the stored propertyType, not the runtime type of the current value.
              /// </summary>
              public override Type PropertyType { get { return propertyType; } }

              private static readonly Attribute[] noAttributes = new Attribute[0]; 
            }
        }
    }
}
