/*
 * Deletes a file on the device. Perform takes a FileInfo, seeds a byte-wise key from its start
 * session number, and writes a FILEDEL command carrying the encoded password and the path. The
 * status code in the state reply then completes the operation, with no data phase.
 */
namespace SYREDOR.Devices.FileOperationsForFileSharing
{
    using System;
    using System.Text;

    using SYREDOR.Devices.FileDriver;
    using SYREDOR.Devices.MemoryEntityClasses;
    using SYREDOR.Devices.MemoryEntityClasses.FileOperations;
    using SYREDOR.Devices.Structures;

    internal class DeleteFileOperator : OperatorReadBase
    {
        private FileInfo _fileInfo;
        private ushort _currentSessionNum;

        public DeleteFileOperator(Device device)
            : base(device)
        {
        }

        public override string CmdStr
        {
            get
            {
                if (this._fileInfo != null)
                {
                    // Directory and FileName are joined as they stand, with no separator added.
                    // Each read of this getter advances the session key, so it is read once per
                    // Perform, through SetCmd.
                    return "FILEDEL " + this.GeneratePassword(this._fileInfo.Password) + ";" + this._fileInfo.Directory + this._fileInfo.FileName;
                }
                // The base constructor reads CmdStr as a query name before any FileInfo is set, so
                // this branch returns only the first word, "FILEDEL".
                return "FILEDEL {0};{1}{2}".Split()[0];
            }
        }

        protected override string StateQeryName
        {
            get { return "DeleteState"; }
        }

        protected override string DataQeryName
        {
            get { return "DeleteReadData"; }
        }

        public override void Perform(Action<int> complete, object inData)
        {
            this.completeAction = complete;
            this._fileInfo = (FileInfo)inData;
            _currentSessionNum = this._fileInfo.StartSessionNum;
            this.SetCmd();
        }

        protected override void ReadState()
        {
            var states = GetStatesStrings();
            if (states.Length == 0) return;
            State.RemoveStructQueries();
            this.operationComplete = CheckState(states);
            this.OnOperationComplete();
        }

        protected override void ReadData()
        {
        }

        /// <summary>
        /// Each password byte is encoded in code page 1251, offset by the next key value n =
        /// (n*99+53) mod 256 and written as two hex digits. With a start number of 0 the first key
        /// is 53, so a byte 0x10 becomes "45". A null password falls back to the default text.
        /// </summary>
        private string GeneratePassword(string password = "АААА")
        {
            var encoder = Encoding.GetEncoding(1251);
            var vs = encoder.GetBytes(password ?? "АААА");
            string retvalue = string.Empty;
            foreach (var v in vs)
            {
                _currentSessionNum = (byte)((_currentSessionNum * 99 + 53) % 256);
                retvalue += ((byte)(v + _currentSessionNum)).ToString("X2");
            }

            return retvalue;
        }
    }
}
