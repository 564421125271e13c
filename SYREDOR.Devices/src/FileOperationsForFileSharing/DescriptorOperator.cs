/*
 * Opens a file on the device and obtains its descriptor. Perform stores the FileInfo and its
 * session start number, then writes a FILEOPEN command with the encoded password, an access flag
 * and the path. After a successful state reply the base class loads the data area. ReadData parses
 * the descriptor from that area before calling back.
 */
namespace SYREDOR.Devices.FileOperationsForFileSharing
{
    using System;
    using System.Linq;
    using System.Text;

    using SYREDOR.Devices.FileDriver;
    using SYREDOR.Devices.MemoryEntityClasses;
    using SYREDOR.Devices.MemoryEntityClasses.FileOperations;
    using SYREDOR.Devices.Structures;

    internal class DescriptorOperator : OperatorReadBase
    {
        private ushort _currentSessionNum;
        private FileInfo _fileInfo;

        public DescriptorOperator(Device device)
            : base(device)
        {
        }

        public override string CmdStr
        {
            get
            {
                if (this._fileInfo != null)
                {
                    // An Access value of 0 sends the flag "1", and any other value sends "10".
                    string reg = (int)this._fileInfo.Access == 0 ? "1" : "10";
                    return "FILEOPEN " + this.GeneratePassword(this._fileInfo.Password) + ";" + reg + ";" + this._fileInfo.Directory + this._fileInfo.FileName;
                }

                // Reached when the base constructor reads CmdStr before a FileInfo is set; the
                // split keeps only "FILEOPEN".
                return "FILEOPEN {0};{1};{2}{3}".Split(new[] { " " }, StringSplitOptions.RemoveEmptyEntries)[0];
            }
        }

        protected override string StateQeryName
        {
            get { return "FileOpenState"; }
        }

        protected override string DataQeryName
        {
            get { return "FileOpenDescriptor"; }
        }

        /// <summary>
        /// Meaningful only after a successful completion; otherwise it keeps whatever value it held
        /// before.
        /// </summary>
        public int Descriptor { get; private set; }

        public override void Perform(Action<int> complete, object inData)
        {
            this.completeAction = complete;
            this.operationComplete = false;
            this._fileInfo = (FileInfo)inData;
            _currentSessionNum = this._fileInfo.StartSessionNum;
            this.SetCmd();
        }

        /// <summary>
        /// Uses the same keyed encoding as the delete command. Before each byte the key n steps as
        /// (n*99+53) mod 256, and the byte plus the key is emitted in hex, giving two digits per
        /// encoded byte.
        /// </summary>
        private string GeneratePassword(string password = "АААА")
        {
            if (password == null) password = "АААА";
            var encoder = Encoding.GetEncoding(1251);
            var vs = encoder.GetBytes(password);
            string retvalue = string.Empty;
            foreach (var v in vs)
            {
                _currentSessionNum = (byte)((_currentSessionNum * 99 + 53) % 256);
                retvalue += ((byte)(v + _currentSessionNum)).ToString("X2");
            }

            return retvalue;
        }

        protected override void ReadData()
        {
            // Only the first dataLen bytes, with the length taken from the state reply, carry the
            // answer.
            var readBytes = Unicon.Common.Connection.Common.TOBYTES(Data.Value.DataVal, false).Take(dataLen).ToArray();
            this.Descriptor = Convert.ToInt32(GetDataString(readBytes));
            this.operationComplete = true;
            this.OnOperationComplete();
        }
    }
}
