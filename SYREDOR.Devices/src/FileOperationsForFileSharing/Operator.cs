/*
 * Runs one request-response exchange with a device over three memory regions: a command string
 * written at 0x5000, a state reply polled from 0x5100, and a data block at 0x5200. SetCmd writes
 * the command, and derived classes hook its write-complete event to StartLoadState. ReadState then
 * parses the state reply: on success it loads Data, and on failure it reports through
 * OnOperationComplete. The result code is kept in NumException and handed to completeAction, which
 * a subclass's Perform must set before any step runs.
 */
using SYREDOR.Devices.MemoryEntityClasses;
using SYREDOR.Devices.Structures;

namespace SYREDOR.Devices.FileOperationsForFileSharing
{
    public abstract class Operator
    {
        #region Константы

        /// <summary>
        /// Together with the node name, this baud rate selects the large slot size.
        /// </summary>
        private const uint USB_BAUND_RATE = 921600;

        #endregion

        #region Приватные поля

        /// <summary>
        /// Receives NumException when the exchange ends; it is invoked without a null check, so it
        /// must be assigned before SetCmd.
        /// </summary>
        protected System.Action<int> completeAction;
        protected bool operationComplete;
        /// <summary>
        /// Payload length in bytes, taken from the sixth token of the state reply; it is only
        /// overwritten when that token exists.
        /// </summary>
        protected ushort dataLen;
        /// <summary>
        /// Largest number of registers per slot when a struct is split for transfer.
        /// </summary>
        protected int slotLen;

        #endregion

        #region Свойства

        public abstract string CmdStr { get; }
        protected abstract string StateQeryName { get; }
        protected abstract string DataQeryName { get; }
        public Device CurrentDevice { get; protected set; }
        protected MemoryEntity<SomeStruct> Cmd { get; set; }
        protected MemoryEntity<StateStruct> State { get; set; }
        protected MemoryEntity<DataStruct> Data { get; set; }

        public int NumException { get; protected set; }

        #endregion

        #region Конструктор

        protected Operator(Device device)
        {
            // The size is 1024 only when the node name differs from the literal and the port runs
            // at 921600. Any other case, including that node at that speed, gets 64.
            this.slotLen = !(((SYREDOR.Interfaces.INodeView)device).NodeName != "МР761ОБР" && device.MB.BaudeRate == USB_BAUND_RATE) ? 64 : 1024;
            this.CurrentDevice = device;
            this.operationComplete = false;
            this.NumException = 0;
        }

        #endregion

        #region Методы операторов

        protected void StartLoadState()
        {
            this.State.LoadStructCycle();
        }

        protected void OperationFail()
        {
            this.operationComplete = false;
            // 255 marks a failed transfer, as distinct from a code reported by the device.
            this.NumException = 255;
            this.OnOperationComplete();
        }

        protected void OnOperationComplete()
        {
            this.completeAction.Invoke(this.NumException);
        }

        protected void SetCmd()
        {
            string cmdStr = this.CmdStr;
            char[] chars = cmdStr.ToCharArray();
            // One extra byte holds a zero terminator, and each char is cut to its low byte, so
            // "FILEREAD 3;2048" (15 chars) becomes 16 bytes.
            var cmdVal = new byte[chars.Length + 1];

            for (var i = 0; i < cmdVal.Length; i++)
            {
                if (i >= chars.Length)
                {
                    cmdVal[i] = 0x0000;
                    continue;
                }
                cmdVal[i] = (byte)chars[i];
            }

            var cmdStruct = new SomeStruct();
            cmdStruct.InitStruct(cmdVal);

            this.Cmd.Value = cmdStruct;

            // Splits the struct's words into writes of at most slotLen, starting at the command
            // address.
            this.Cmd.Slots = OperatorHelpClasses.SetSlots(cmdStruct.Values, 0x5000, slotLen);
            this.Cmd.SaveStruct();
        }

        protected virtual void ReadState()
        {
            string[] states = this.GetStatesStrings();
            // An empty reply returns before RemoveStructQueries, so the state queries stay in
            // place.
            if (states.Length == 0) return;
            this.State.RemoveStructQueries();

            if (this.CheckState(states))
            {
                if (states.Length > 5)
                {
                    this.dataLen = System.Convert.ToUInt16(states[5]);
                }
                this.Data.LoadStruct();
            }
            else
            {
                this.operationComplete = false;
                this.OnOperationComplete();
            }
        }
        #endregion

        #region helpers

        /// <summary>
        /// Takes the bytes of StateVal up to the first zero byte and splits them on spaces and
        /// colons, dropping empty entries, so "A:0  B" gives ["A","0","B"].
        /// </summary>
        protected string[] GetStatesStrings()
        {
            System.Collections.Generic.List<char> charList = new System.Collections.Generic.List<char>();
            byte[] readBytes = Unicon.Common.Connection.Common.TOBYTES(this.State.Value.StateVal, false);
            foreach (byte symbol in readBytes)
            {
                if (symbol != 0x0)
                {
                    charList.Add((char)symbol);
                }
                else
                {
                    break;
                }
            }

            string statesStr = new string(charList.ToArray());

            return statesStr.Split(new[] { ' ', ':' }, System.StringSplitOptions.RemoveEmptyEntries);
        }

        /// <summary>
        /// Token 1 is the result code. 0 means success, and a nonzero number is kept as
        /// NumException. Text that fails to parse becomes 255, because TryParse leaves numException
        /// at 0.
        /// </summary>
        protected bool CheckState(string[] states)
        {
            int numException;
            if (int.TryParse(states[1], out numException))
            {
                if (numException == 0)
                {
                    this.NumException = 0;
                    return true;
                }
            }
            this.NumException = numException == 0 ? 255 : numException;
            return false;
        }

        /// <summary>
        /// Reads exactly dataLen bytes and skips zero bytes instead of stopping at them; readBytes
        /// must hold at least dataLen entries.
        /// </summary>
        protected string GetDataString(byte[] readBytes)
        {
            System.Collections.Generic.List<char> charList = new System.Collections.Generic.List<char>();
            for (int i = 0; i < this.dataLen; i++)
            {
                if (readBytes[i] != 0x0)
                {
                    charList.Add((char)readBytes[i]);
                }

            }

            return new string(charList.ToArray());
        }
        #endregion
    }
}
