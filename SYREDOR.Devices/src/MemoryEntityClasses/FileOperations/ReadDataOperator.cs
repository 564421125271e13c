/*
 * Reads a file in 2048-byte requests. Perform writes FILEREAD with the descriptor, and each state
 * reply gives the length of the chunk. ReadData appends that many bytes, raises ReadDataOk and
 * sends the same command again. A chunk of length 0 ends the loop and calls back, leaving the
 * collected bytes in ReadBytes.
 */
namespace SYREDOR.Devices.MemoryEntityClasses.FileOperations
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using SYREDOR.Devices.Structures;

    internal class ReadDataOperator : OperatorReadBase
    {
        private const int DATA_LEN = 2048;
        private readonly List<byte> _readBytes;
        private int _descriptor;

        public event Action ReadDataOk;

        public ReadDataOperator(Device device)
            : base(device)
        {
            this._readBytes = new List<byte>();
        }

        public override string CmdStr
        {
            get
            {
                return string.Format("FILEREAD {0};{1}", this._descriptor, ReadDataOperator.DATA_LEN);
            }
        }

        protected override string StateQeryName
        {
            get
            {
                return "ReadDataState";
            }
        }

        protected override string DataQeryName
        {
            get
            {
                return "ReadData";
            }
        }

        public byte[] ReadBytes
        {
            get
            {
                // Returns a new array copy, so later chunks do not change an array already handed
                // out.
                return _readBytes.ToArray();
            }
        }

        public override void Perform(Action<int> complete, object inData)
        {
            completeAction = complete;
            // Cleared so a new Perform on the same instance does not keep bytes from an earlier
            // file.
            _readBytes.Clear();
            _descriptor = Convert.ToInt32(inData);
            SetCmd();
        }

        protected override void ReadData()
        {
            if (dataLen != 0)
            {
                var bytes = Unicon.Common.Connection.Common.TOBYTES(Data.Value.DataVal, false);
                _readBytes.AddRange(bytes.Take(dataLen));
                // The next request is sent before ReadDataOk is raised, so handlers run while that
                // request is already under way.
                SetCmd();
                this.OnReadDataOk();
            }
            else
            {
                // A zero-length reply marks the end of the file.
                this.operationComplete = true;
                this.OnOperationComplete();
            }
        }

        private void OnReadDataOk()
        {
            ReadDataOk?.Invoke();
        }
    }
}
