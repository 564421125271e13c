using ITKZ.Properties;
using SYREDOR.Devices.Structures;
using SYREDOR.Devices.Structures.Attributes;
using SYREDOR.Forms.ValidatingClasses;
using Unicon.Common.Connection;

namespace ITKZ.Structures
{
    /// <summary>
    /// Second address-and-speed layout, where speed comes from the DeviceSpeed2 list.
    /// </summary>
    public class NumAndSpeedDevice2 : StructBase
    {
        #region Переменные

            [Layout(0)] private ushort _devAddrAndSpeed;

        #endregion

        #region Свойства

            [BindingProperty(0)]
            public byte DvNum
            {
                get { return Common.LOBYTE(_devAddrAndSpeed); }
                // Writing the address overwrites the whole word, so the speed bits in the high
                // byte are set to zero.
                set { _devAddrAndSpeed = value; }
            }

            [BindingProperty(1)]
            public string BaundRate
            {
                get
                {
                    // Speed is read from bits 8-15 with the GetSinceOne form, so it is not the
                    // same mapping as the Validator.Get call in NumAndSpeedDevice1.
                    return Validator.GetSinceOne(this._devAddrAndSpeed, Strings.DeviceSpeed2, 8, 9, 10, 11, 12, 13, 14, 15);
                }
                // The setter is empty, so assigning a baud rate has no effect on the register.
                set
                {
                }
            }

        #endregion

    }
}
