using System;
using System.ComponentModel;
using System.Linq;

namespace SYREDOR.MR301
{
    /// <summary>
    /// Свойства устройства для таблицы свойств, отобранные по категории (таблица Mono не отбирает их
    /// по BrowsableAttributes и берёт свойства у владельца); значения читаются и пишутся в самом
    /// устройстве.
    /// </summary>
    public class CategoryView : CustomTypeDescriptor
    {
        private readonly object _device;
        private readonly Func<string, bool> _shown;

        public CategoryView(object device, Func<string, bool> shown)
            : base(TypeDescriptor.GetProvider(device).GetTypeDescriptor(device))
        {
            this._device = device;
            this._shown = shown;
        }

        public override PropertyDescriptorCollection GetProperties()
        {
            return this.GetProperties(null);
        }

        public override PropertyDescriptorCollection GetProperties(Attribute[] attributes)
        {
            return new PropertyDescriptorCollection(TypeDescriptor.GetProperties(this._device, attributes)
                .Cast<PropertyDescriptor>()
                .Where(p => this._shown(p.Category))
                .Select(p => (PropertyDescriptor)new DevicePropertyDescriptor(p, this._device))
                .ToArray());
        }

        public override object GetPropertyOwner(PropertyDescriptor pd)
        {
            return this;
        }

        /// <summary>
        /// Свойство устройства, читаемое и записываемое в устройстве, какой бы объект ни передала таблица
        /// </summary>
        private class DevicePropertyDescriptor : PropertyDescriptor
        {
            private readonly PropertyDescriptor _property;
            private readonly object _device;

            public DevicePropertyDescriptor(PropertyDescriptor property, object device) : base(property)
            {
                this._property = property;
                this._device = device;
            }

            public override Type ComponentType
            {
                get { return typeof(CategoryView); }
            }

            public override bool IsReadOnly
            {
                get { return this._property.IsReadOnly; }
            }

            public override Type PropertyType
            {
                get { return this._property.PropertyType; }
            }

            public override object GetValue(object component)
            {
                return this._property.GetValue(this._device);
            }

            public override void SetValue(object component, object value)
            {
                this._property.SetValue(this._device, value);
            }

            public override bool CanResetValue(object component)
            {
                return false;
            }

            public override void ResetValue(object component)
            {
            }

            public override bool ShouldSerializeValue(object component)
            {
                return false;
            }
        }
    }
}
