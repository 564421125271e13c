/*
 * Writes a byte array to an open file in chunks of up to 2048 bytes. For each chunk WriteData pads
 * it into the data area, computes its CRC16 and saves it. The finished data write makes the base
 * class send FILEWRITE with the descriptor, the chunk length and that CRC. A good state reply
 * calls WriteData again for the next chunk, and the callback runs once all chunks are sent; a bad
 * status or a failed transfer ends early.
 */
namespace SYREDOR.Devices.MemoryEntityClasses.FileOperations
{
    using System;
    using System.Linq;

    using SYREDOR.Devices.Structures;

    internal class WriteDataOperator : OperatorWriteBase
    {
        private const string FILEWRITE_PATTERN = "FILEWRITE {0};{1};{2}";
        private const ushort MAX_LEN = 2048;
        private int _descriptor;
        private ushort _crc;
        /// <summary>
        /// Byte count of the chunk currently being sent; _count is the total number of chunks and
        /// _counter the number already saved.
        /// </summary>
        private int _curLen;
        private int _residue;
        private int _count;
        private int _counter;
        private byte[] _writeBytes;

        public event Action WriteDataOk;

        public WriteDataOperator(Device device) : base(device)
        {
            this._crc = 0;
            this._writeBytes = new byte[]{};
        }

        public override string CmdStr
        {
            get
            {
                // _crc is tested first, so the base constructor, which reads CmdStr before
                // _writeBytes is assigned, gets the bare "FILEWRITE" without touching the
                // unassigned array.
                if (this._crc == 0 || this._writeBytes.Length == 0)
                {
                    return FILEWRITE_PATTERN.Split()[0];
                }
                return string.Format(FILEWRITE_PATTERN, this._descriptor, this._curLen, this._crc);
            }
        }

        protected override string StateQeryName
        {
            get
            {
                return "WriteDataState";
            }
        }

        protected override string DataQeryName
        {
            get
            {
                return "WriteData";
            }
        }

        public override void Perform(Action<int> complete, object inData)
        {
            this.completeAction = complete;
            this.operationComplete = false;
            var writeStruct = (WriteFileOption)inData;
            this._writeBytes = writeStruct.WriteBytes;
            this._descriptor = writeStruct.Descriptor;
            this.StartWriteData();
        }

        private void StartWriteData()
        {
            // The chunk count rounds up: 5000 bytes give 2 full chunks plus a residue of 904, so
            // _count is 3. An empty array gives 0, and WriteData completes at once.
            this._count = this._writeBytes.Length / WriteDataOperator.MAX_LEN;
            this._counter = 0;
            this._residue = this._writeBytes.Length % WriteDataOperator.MAX_LEN;
            if (_residue != 0)
            {
                _count++;
            }
            WriteData();
        }

        protected override void WriteData()
        {
            if (this._count > this._counter)
            {
                // The chunk length is 2048 while at least 2048 bytes remain, else the residue. For
                // 4096 bytes the residue is 0, but both chunks are full, so it is never used.
                this._curLen = this._writeBytes.Skip(WriteDataOperator.MAX_LEN * this._counter).ToArray().Length >= WriteDataOperator.MAX_LEN ? WriteDataOperator.MAX_LEN : this._residue;
                // The buffer is always full size; bytes past _curLen stay zero, and only _curLen
                // is announced in the command.
                var bytes = new byte[WriteDataOperator.MAX_LEN];
                var bufBytes = this._writeBytes.Skip(WriteDataOperator.MAX_LEN * this._counter).Take(_curLen).ToArray();
                for (int i = 0; i < bufBytes.Length; i++)
                {
                    bytes[i] = bufBytes[i];
                }

                // The CRC covers only the real chunk bytes, not the zero padding.
                this._crc = Unicon.Common.Connection.CRC16.CalcCrcFast(bufBytes, bufBytes.Length);

                var bytesCrc = Unicon.Common.Connection.Common.TOBYTE(_crc, true);
                // The CRC is split into two bytes and rebuilt with the pair passed in reverse
                // index order before it goes into the command.
                _crc = Unicon.Common.Connection.Common.TOWORD(bytesCrc[1], bytesCrc[0]);
                
                DataStruct dataStr = new DataStruct();
                dataStr.InitStruct(bytes);
                this.Data.Value = dataStr;
                this.Data.SaveStruct();
                // Incremented as soon as the save is requested, so the next ReadState moves on to
                // the following chunk.
                _counter++;
                // Raised for each chunk once it is queued for saving, before the device has
                // confirmed it.
                this.OnWriteDataOk();
            }
            else
            {
                this.operationComplete = true;
                this.OnOperationComplete();
            }
        }

        private void OnWriteDataOk()
        {
            WriteDataOk?.Invoke();
        }

        protected override void ReadState()
        {
            var states = GetStatesStrings();
            if (states.Length == 0) return;
            State.RemoveStructQueries();
            if (CheckState(states))
            {
                // Success on the previous chunk's command sends the next chunk, or completes when
                // none remain.
                WriteData();
            }
            else
            {
                this.operationComplete = false;
                this.OnOperationComplete();
            }
        }

        /// <summary>
        /// Pairs the descriptor of an open file with the bytes to write; Perform expects this
        /// object as its input.
        /// </summary>
        internal class WriteFileOption
        {
            public int Descriptor { get; private set; }
            public byte[] WriteBytes { get; private set; }

            public WriteFileOption(int descriptor, byte[] data)
            {
                this.Descriptor = descriptor;
                this.WriteBytes = data;
            }
        }
    }
}
