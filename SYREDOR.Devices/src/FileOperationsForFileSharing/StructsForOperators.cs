/*
 * Fixed-size word buffers laid over the device regions the operators use, holding command text,
 * state text and data chunks as ushort arrays.
 */
using SYREDOR.Devices.Structures;
using SYREDOR.Devices.Structures.Attributes;

namespace SYREDOR.Devices.FileOperationsForFileSharing
{
    #region Структуры
    public class CmdStruct : StructBase
    {
        /// <summary>
        /// 256 words give room for 512 bytes of command text.
        /// </summary>
        public const ushort LEN_USHORT = 256;

        [Layout(0, Count = LEN_USHORT)]
        private ushort[] _cmdVal;

        public ushort[] CmdVal
        {
            get { return this._cmdVal; }
            set { this._cmdVal = value; }
        }
    }

    public class StateStruct : StructBase
    {
        /// <summary>
        /// 128 words give 256 bytes of state text.
        /// </summary>
        public const ushort LEN_USHORT = 128;

        [Layout(0, Count = LEN_USHORT)]
        private ushort[] _stateVal;

        public ushort[] StateVal
        {
            get { return this._stateVal; }
            set { this._stateVal = value; }
        }
    }

    public class DataStruct : StructBase
    {
        /// <summary>
        /// 1024 words hold 2048 bytes, which is one full chunk as requested by ReadDataOperator.
        /// </summary>
        public const ushort LEN_USHORT = 1024;

        [Layout(0, Count = LEN_USHORT)]
        private ushort[] _dataVal;

        public ushort[] DataVal
        {
            get { return this._dataVal; }
            set { this._dataVal = value; }
        }
    }

    #endregion
}
