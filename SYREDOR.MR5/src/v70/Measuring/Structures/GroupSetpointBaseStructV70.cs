/*
 * Holds the active setpoint group word and maps it to and from a display string, choosing the name
 * list by firmware version: above 70.06 StringsConfig.Groups, otherwise SetpointsNamesV1.
 */
using SYREDOR.Devices.Structures;
using SYREDOR.Devices.Structures.Attributes;
using SYREDOR.Forms.ValidatingClasses;
using SYREDOR.MR5.v70.Configuration;

namespace SYREDOR.MR5.v70.Measuring.Structures
{
    public class GroupSetpointBaseStructV70 : StructBase
    {
        [Layout(0)] private ushort _group;

        /// <summary>
        /// Exactly 70.06 still uses the older list, while 70.07 switches to Groups; SetGroup
        /// applies the same threshold, so a read and a write with the same version agree.
        /// </summary>
        public string GetGroup(double version)
        {
            if (version > 70.06)
            {
                return Validator.Get(this._group, StringsConfig.Groups);
            }
            return Validator.Get(this._group, StringsConfig.SetpointsNamesV1);
        }

        public void SetGroup(double version, string value)
        {
            this._group = Validator.Set(value, version > 70.06 ? StringsConfig.Groups : StringsConfig.SetpointsNamesV1);
        }
    }
}
