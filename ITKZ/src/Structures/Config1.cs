/*
 * Holds three per-phase current limits as 16-bit words in hundredths. It exposes them as doubles
 * both for binding and for XML serialization, under the element names given in the attributes.
 */
using SYREDOR.Devices.Structures;
using SYREDOR.Devices.Structures.Attributes;
using SYREDOR.Forms.ValidatingClasses;
using System;
using System.Xml.Serialization;

namespace ITKZ.Structures
{
    public class Config1 : StructBase
    {
        #region Переменные

            [Layout(0)] private ushort _iaLimit;
            [Layout(1)] private ushort _ibLimit;
            [Layout(2)] private ushort _icLimit;

        #endregion

        #region Свойства
            [XmlElement(ElementName = "Уставка_фазы_А")]
            [BindingProperty(0)]
            public double IaLimit
            {
                // A stored 1234 reads as 12.34. The setter rounds to the nearest hundredth, so
                // 12.346 is stored as 1235, and only values from 0 to 655.35 fit in the ushort.
                get { return _iaLimit / 100.0; }
                set { _iaLimit = (ushort) Math.Round((value * 100.0)); }
            }

            [XmlElement(ElementName = "Уставка_фазы_B")]
            [BindingProperty(1)]
            public double IbLimit
            {
                get { return _ibLimit / 100.0; }
                // Same hundredths scaling as IaLimit.
                set { _ibLimit = (ushort)Math.Round((value * 100.0)); }
            }

            [XmlElement(ElementName = "Уставка_фазы_C")]
            [BindingProperty(2)]
            public double IcLimit
            {
                get { return _icLimit / 100.0; }
                // Same hundredths scaling as IaLimit.
                set { _icLimit = (ushort)Math.Round((value * 100.0)); }
            }

        #endregion
    }
}
