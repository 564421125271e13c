/*
 * Drives device commands through the set-command, poll-state, read-data cycle of the operator base
 * classes. SessionNumberOperator gets a number with GETNUMBER. SendCommandOperator can take that
 * number in Perform and uses it to scramble passwords for FORMAT and NEWPASSWORD, then parses the
 * reply text into FileInDirectory. WriteDataOperator sends a byte buffer as a series of FILEWRITE
 * chunks of up to 2048 bytes, sending the next chunk each time the device's state check passes.
 * Each operator ends by calling OnOperationComplete, with operationComplete telling whether it
 * succeeded.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Unicon.Common.Connection;

namespace SYREDOR.Devices.FileOperationsForFileSharing
{
    internal class SendCommandOperator : OperatorReadBase
    {
        private readonly string _command;
        private readonly string _password;
        /// <summary>
        /// Seed for password scrambling. GeneratePassword advances it for every byte, so the same
        /// command string is not produced twice from one seed.
        /// </summary>
        private int _currentSessionNum;
        public string FileInDirectory { get; private set; }

        public string OldPassword { get; set; }

        public string NewPassword { get; set; }

        public SendCommandOperator(Device device, string command, string password = "АААА")
            : base(device)
        {
            this._command = command;
            this._password = password;
        }

        public override string CmdStr
        {
            get
            {
                switch (_command)
                {
                    case "NEWPASSWORD":
                        // Both passwords share _currentSessionNum, so the NewPassword bytes
                        // continue the sequence where the OldPassword bytes ended.
                        return _command + " " + this.GeneratePassword(this.OldPassword) + ";" + this.GeneratePassword(this.NewPassword);
                    case "FORMAT":
                        return "FORMAT " + this.GeneratePassword(_password);
                    default:
                        return _command;
                }
            }
        }

        /// <summary>
        /// Опрос
        /// </summary>
        protected override string StateQeryName => "CommandState";

        /// <summary>
        /// Чтение
        /// </summary>
        protected override string DataQeryName => "DataCommand";

        protected override void ReadData()
        {
            // Only the first dataLen bytes of the reply are text. Slashes are removed and the
            // result is split on ';'.
            byte[] dataByte = Common.TOBYTES(this.Data.Value.DataVal, false).Take(this.dataLen).ToArray();
            FileInDirectory = GetDataString(dataByte).Replace("/", "");
            string[] st_lenfile = FileInDirectory.Split((char)59);
            try
            {
                // An entry whose second field is 16 gets its first field bracketed, so "DOCS;16"
                // becomes "[DOCS];16". A missing or non-numeric second field throws, the exception
                // is swallowed, and the text stays unchanged.
                if (Int32.Parse(st_lenfile[1]) == 16)
                {
                    string createdDirName = st_lenfile[0].Insert(0, "[").Insert(st_lenfile[0].Length + 1, "]");
                    this.FileInDirectory = FileInDirectory.Remove(0, st_lenfile[0].Length).Insert(0, createdDirName);
                }
            }
            catch
            { }
            this.operationComplete = true;
            this.OnOperationComplete();
        }
        public override void Perform(Action<int> complete, object inData)
        {
            this.completeAction = complete;
            this.operationComplete = false;
            // inData must be a boxed ushort, because this unboxing cast throws for any other boxed
            // type, even an int.
            if (inData != null)
                this._currentSessionNum = (ushort)inData;
            this.SetCmd();
        }

        private string GeneratePassword(string password = "АААА")
        {
            if (password == null)
                password = "АААА";
            Encoding encoding = Encoding.GetEncoding("windows-1251");
            byte[] bytes = encoding.GetBytes(password);
            string result = string.Empty;
            foreach (var t in bytes)
            {
                // Each byte advances the seed as (n*99+53) mod 256, so 1 becomes 152. It then adds
                // the seed to the byte with wrap-around and writes the sum as two hex digits, so
                // the output is twice the encoded length.
                this._currentSessionNum = (byte)((this._currentSessionNum * 99 + 53) % 256);
                result += ((byte)((byte)(t) + this._currentSessionNum)).ToString("X2");
            }
            return result;
        }
    }

    internal class SessionNumberOperator : OperatorReadBase
    {
        /// <summary>
        /// Returns 0 until a reply has been parsed, and again after the next Perform resets
        /// operationComplete.
        /// </summary>
        public ushort SessionNumber => operationComplete ? this._sessionNumber : (ushort)0;

        private ushort _sessionNumber;
        public SessionNumberOperator(Device device)
            : base(device)
        {

        }

        public override string CmdStr => "GETNUMBER";

        /// <summary>
        /// Опрос
        /// </summary>
        protected override string StateQeryName => "GetNumberState";

        /// <summary>
        /// Чтение
        /// </summary>
        protected override string DataQeryName => "GetNumberData";

        public override void Perform(Action<int> complete, object inData)
        {
            this.completeAction = complete;
            this.operationComplete = false;
            this.SetCmd();
        }

        protected override void ReadData()
        {
            byte[] dataByte = Common.TOBYTES(Data.Value.DataVal, false).Take(this.dataLen)
                .ToArray();
            string sessionNumbe = GetDataString(dataByte);
            // Convert.ToUInt16 throws on non-numeric text or values above 65535, and completion is
            // then never signalled.
            this._sessionNumber = Convert.ToUInt16(sessionNumbe);
            this.operationComplete = true;
            this.OnOperationComplete();
        }
    }

    internal class WriteDataOperator : OperatorWriteBase
    {
        private const ushort MAX_LEN = 2048;

        private int _descriptor;
        private ushort _crc;

        /// <summary>
        /// _curLen is the current chunk length sent in CmdStr, _count the number of chunks,
        /// _counter the index of the next chunk, and _residue the size of a final partial chunk.
        /// </summary>
        private int _curLen;
        private int _residue;
        private int _count;
        private int _counter;
        private byte[] _writeBytes;

        public event Action WriteDataOk;

        public WriteDataOperator(Device device)
            : base(device)
        {
            this._crc = 0;
            this._writeBytes = new byte[0];
        }

        public override string CmdStr =>
            $"FILEWRITE {this._descriptor};{this._curLen};{this._crc}";


        /// <summary>
        /// Опрос
        /// </summary>
        protected override string StateQeryName => "WriteDataState";

        /// <summary>
        /// Чтение
        /// </summary>
        protected override string DataQeryName => "WriteData";


        public override void Perform(Action<int> complete, object inData)
        {
            this.completeAction = complete;
            this.operationComplete = false;
            WriteFileOption option = (WriteFileOption)inData;
            this._writeBytes = option.WriteBytes;
            this._descriptor = option.Descriptor;

            this.StartWriteData();
        }

        private void StartWriteData()
        {
            // The chunk count is rounded up. 5000 bytes give 2 full chunks plus a 904-byte
            // residue, so 3 chunks. An empty buffer gives 0 chunks and completes at once.
            this._count = this._writeBytes.Length / MAX_LEN;
            this._counter = 0;
            this._residue = this._writeBytes.Length % MAX_LEN;
            if (this._residue != 0)
            {
                this._count++;
            }
            this.WriteData();
        }

        protected override void WriteData()
        {
            if (this._count > this._counter)
            {
                // A chunk is full when at least MAX_LEN bytes remain, otherwise it takes the
                // residue. For exact multiples the zero residue is never reached.
                this._curLen = this._writeBytes.Skip(MAX_LEN * this._counter).ToArray().Length >= MAX_LEN ? MAX_LEN : this._residue;
                // The sent structure is always MAX_LEN bytes, zero-padded after the chunk, while
                // the CRC covers only the real bytes.
                byte[] writBytes = new byte[MAX_LEN];
                byte[] tempBytes = this._writeBytes.Skip(MAX_LEN * this._counter).Take(this._curLen).ToArray();
                for (int i = 0; i < tempBytes.Length; i++)
                {
                    writBytes[i] = tempBytes[i];
                }
                this._crc = CRC16.CalcCrcFast(tempBytes, tempBytes.Length);
                // The CRC is repacked from its two bytes, taken in reverse index order, before
                // CmdStr sends it.
                byte[] vals = Common.TOBYTE(this._crc, true);
                this._crc = Common.TOWORD(vals[1], vals[0]);
                DataStruct s = new DataStruct();
                s.InitStruct(writBytes);
                this.Data.Value = s;
                this.Data.SaveStruct();

                // The counter moves before WriteDataOk fires, so handlers see the index of the
                // next chunk.
                this._counter++;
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
            this.WriteDataOk?.Invoke();
        }

        protected override void ReadState()
        {
            string[] stateStrings = this.GetStatesStrings();
            if (stateStrings.Length == 0) return;
            this.State.RemoveStructQueries();
            // A passing state check sends the next chunk, or completes once all chunks are sent. A
            // failing check ends the write with operationComplete false.
            if (this.CheckState(stateStrings))
            {
                this.WriteData();
            }
            else
            {
                this.operationComplete = false;
                this.OnOperationComplete();
            }
        }

        internal class WriteFileOption
        {
            public int Descriptor { get; }
            public byte[] WriteBytes { get; }

            public WriteFileOption(int descriptor, byte[] data)
            {
                this.Descriptor = descriptor;
                this.WriteBytes = data;
            }
        }
    }
}
