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
                // Only the low byte changes, so the speed code in the high byte is kept.
                set { _devAddrAndSpeed = Common.TOWORD(Common.HIBYTE(_devAddrAndSpeed), value); }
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
                // The code is stored counting from one, as GetSinceOne reads it; the address byte
                // is kept, and a text not in DeviceSpeed2 leaves the word unchanged.
                set
                {
                    int index = Strings.DeviceSpeed2.IndexOf(value);
                    if (index >= 0) this._devAddrAndSpeed = Common.TOWORD((byte)(index + 1), Common.LOBYTE(this._devAddrAndSpeed));
                }
            }

        #endregion

    }
}
