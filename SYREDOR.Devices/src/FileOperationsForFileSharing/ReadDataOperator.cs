/*
 * Reads a file from the device in chunks of up to 2048 bytes. It reissues the command for the
 * given descriptor after each chunk and appends the bytes until the device reports a zero length.
 */
using System.Collections.Generic;
using System.Linq;

namespace SYREDOR.Devices.FileOperationsForFileSharing
{
    class ReadDataOperator : OperatorReadBase
    {
        /// <summary>
        /// Requested chunk size, equal to the 1024 words of DataStruct.
        /// </summary>
        private const int DATA_LEN = 2048;
        private readonly List<byte> _readBytes;
        private int _descriptor;
        
        public ReadDataOperator(Device device) : base(device)
        {
            this._readBytes = new List<byte>();
        }
        
        /// <summary>
        /// The descriptor is formatted into the command text each time SetCmd runs.
        /// </summary>
        public override string CmdStr => $"FILEREAD {this._descriptor};{DATA_LEN}";

        protected override string StateQeryName => "ReadDataState";

        protected override string DataQeryName => "ReadData";

        public event System.Action ReadDataOk;

        public byte[] ReadBytes => this._readBytes.ToArray();

        public override void Perform(System.Action<int> complete, object inData)
        {
            this.completeAction = complete;
            this._readBytes.Clear();
            // inData must convert to an int, the descriptor of the file to read.
            this._descriptor = System.Convert.ToInt32(inData);
            this.SetCmd();
        }

        protected override void ReadData()
        {
            // A zero length ends the read. dataLen keeps its previous value if the state reply had
            // no sixth token.
            if (this.dataLen != 0x0)
            {
                byte[] data = Unicon.Common.Connection.Common.TOBYTES(this.Data.Value.DataVal, false);

                this._readBytes.AddRange(data.Take(this.dataLen));

                // The next chunk is requested before subscribers hear about this one.
                this.SetCmd();
                OnReadDataOk();
            }
            else
            {
                this.operationComplete = true;
                // Reports NumException, which CheckState set to 0 for this final reply.
                OnOperationComplete();
            }
        }

        private void OnReadDataOk()
        {
            this.ReadDataOk?.Invoke();
        }


    }
}
