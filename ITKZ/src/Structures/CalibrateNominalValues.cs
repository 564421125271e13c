/*
 * Carries a block of four 16-bit nominal-value words that are read and written as one layout.
 * Three of them are bound as plain ushort properties without scaling, so the numbers shown are the
 * raw device values.
 */
using SYREDOR.Devices.Structures;
using SYREDOR.Devices.Structures.Attributes;
using Unicon.Common.Connection;

namespace ITKZ.Structures
{
    public class CalibrateNominalValues : StructBase
    {
        #region Переменные

        [Layout(0)] private ushort _ifNomValue;
        [Layout(1)] private ushort _inPrimaryKoeff;
        [Layout(2)] private ushort _u0NomValue;
        [Layout(3)] private ushort _vRef;
        #endregion


        /// <summary>
        /// The BindingProperty index matches the Layout index of the backing word.
        /// </summary>
        [BindingProperty(0)]
        public ushort IfNomValue
        {
            get { return _ifNomValue; }
            set { _ifNomValue = value; }
        }

        [BindingProperty(1)]
        public ushort InPrimaryKoeff
        {
            get { return _inPrimaryKoeff; }
            set { _inPrimaryKoeff = value; }
        }

        [BindingProperty(2)]
        public ushort U0NomValue
        {
            get { return _u0NomValue; }
            set { _u0NomValue = value; }
        }

        
    }
}
