/*
 * Lays out a settings block: three per-phase current limits, a reserve field, three per-phase time
 * settings and an auto-acknowledge interval, all in the order of their Layout indices. Limits are
 * kept in hundredths and shown as doubles. The time words pass through unchanged, and this code
 * does not state their units.
 */
using SYREDOR.Devices.Structures;
using SYREDOR.Devices.Structures.Attributes;
using SYREDOR.Forms.ValidatingClasses;
using System;
using System.Xml.Serialization;

namespace ITKZ.Structures
{
    public class Config2 : StructBase
    {
        #region Переменные

            [Layout(0)] private ushort _iaLimit;
            [Layout(1)] private ushort _ibLimit;
            [Layout(2)] private ushort _icLimit;
            /// <summary>
            /// Declared with Count = 7 and Ignore. It sits between the limits and the time words
            /// and has no bound property, so BindingProperty numbering continues at 3 with IaTime.
            /// </summary>
            [Layout(3, Count = 7, Ignore = true)] private ushort[] _reserve;
            [Layout(4)] private ushort _iaTime;
            [Layout(5)] private ushort _ibTime;
            [Layout(6)] private ushort _icTime;
            [Layout(7)] private ushort _autokvitTime;
        #endregion

        #region Свойства
            [XmlElement(ElementName = "Уставка_фазы_А")]
            [BindingProperty(0)]
            public double IaLimit
            {
                get { return _iaLimit / 100.0; }
                // Hundredths scaling: 50.5 is stored as 5050, and only values from 0 to 655.35
                // fit.
                set { _iaLimit = (ushort) Math.Round((value * 100.0)); }
            }

            [XmlElement(ElementName = "Уставка_фазы_B")]
            [BindingProperty(1)]
            public double IbLimit
            {
                get { return _ibLimit / 100.0; }
                set { _ibLimit = (ushort)Math.Round((value * 100.0)); }
            }

            [XmlElement(ElementName = "Уставка_фазы_C")]
            [BindingProperty(2)]
            public double IcLimit
            {
                get { return _icLimit / 100.0; }
                set { _icLimit = (ushort)Math.Round((value * 100.0)); }
            }

            [XmlElement(ElementName = "Уставка_времени_фазы_A")]
            [BindingProperty(3)]
            public ushort IaTime
            {
                // Time settings are copied as-is, so the bound number is the raw word.
                get { return _iaTime; }
                set { _iaTime = value; }
            }

            [XmlElement(ElementName = "Уставка_времени_фазы_B")]
            [BindingProperty(4)]
            public ushort IbTime
            {
                get { return _ibTime; }
                set { _ibTime = value; }
            }

            [XmlElement(ElementName = "Уставка_времени_фазы_C")]
            [BindingProperty(5)]
            public ushort IcTime
            {
                get { return _icTime; }
                set { _icTime = value; }
            }

            [XmlElement(ElementName = "Интервал_автоквитирования")]
            [BindingProperty(6)]
            public ushort AutokvitTime
            {
                // Bound at index 6, the last bound entry. Like the time settings, the value is raw
                // with no scaling.
                get { return _autokvitTime ; }
                set { _autokvitTime = value; }
            }

        #endregion
    }
}
