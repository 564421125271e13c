/*
 * Packs a device address and a baud-rate choice into one 16-bit word. The address is its low byte.
 * The speed is read and written through Validator with the two-entry DeviceSpeed1 list and the
 * argument 8.
 */
using ITKZ.Properties;
using SYREDOR.Devices.Structures;
using SYREDOR.Devices.Structures.Attributes;
using SYREDOR.Forms.ValidatingClasses;
using Unicon.Common.Connection;

namespace ITKZ.Structures
{
    public class NumAndSpeedDevice1 : StructBase
    {
        #region Переменные

            [Layout(0)] private ushort _devAddrAndSpeed;

        #endregion

        #region Свойства

            [BindingProperty(0)]
            public byte DvNum
            {
                get { return Common.LOBYTE(_devAddrAndSpeed); }
                // Rebuilds the word from the old high byte and the new address, so the speed part
                // is left as it was.
                set { _devAddrAndSpeed = Common.TOWORD(Common.HIBYTE(_devAddrAndSpeed),value); }
            }

            [BindingProperty(1)]
            public string BaundRate
            {
                get
                {
                    return Validator.Get(this._devAddrAndSpeed, Strings.DeviceSpeed1, 8);
                }
                set
                {
                    this._devAddrAndSpeed = Validator.Set(value, Strings.DeviceSpeed1, this._devAddrAndSpeed, 8);

                }
            }

        #endregion

    }
}
