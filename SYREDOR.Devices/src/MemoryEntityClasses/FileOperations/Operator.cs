/*
 * Base for device file commands exchanged through three memory areas: command text is written to
 * one area, a state area is polled for the reply, and a data area is read or written as needed.
 * SetCmd encodes the text and writes it in slots, and ReadState parses the state reply and either
 * loads data or finishes. Every path ends in OnOperationComplete, which hands NumException to the
 * callback stored by Perform. SetSlots cuts word arrays into writes no longer than slotLen, and
 * the three structs fix the sizes of the areas.
 */
namespace SYREDOR.Devices.MemoryEntityClasses.FileOperations
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using SYREDOR.Devices.Structures;
    using SYREDOR.Devices.Structures.Attributes;
    using SYREDOR.Interfaces;

    public abstract class Operator
    {
        private const uint USB_BAUND_RATE = 921600;
        protected Action<int> completeAction;
        protected MemoryEntity<SomeStruct> Cmd { get; set; }
        protected MemoryEntity<StateStruct> State { get; set; }
        protected MemoryEntity<DataStruct> Data { get; set; }
        public Device CurrentDevice { get; protected set; }
        protected abstract string StateQeryName { get; }
        protected abstract string DataQeryName { get; }
        public abstract string CmdStr { get; }
        /// <summary>
        /// 0 means success, and 0xFF means a failed transfer or an unreadable status. Any other
        /// value is the status code the device reported.
        /// </summary>
        public int NumException { get; protected set; }

        protected bool operationComplete;
        /// <summary>
        /// Length in bytes of the data reply, taken from the sixth word of the state reply.
        /// </summary>
        protected ushort dataLen;
        protected int slotLen;

        protected Operator(Device device)
        {
            // The slot length is 1024 only when the node name differs from "МР761ОБР" and the link
            // runs at 921600 baud; in every other case it is 64.
            slotLen = !(((INodeView)device).NodeName != "МР761ОБР" && device.MB.BaudeRate == USB_BAUND_RATE) ? 64 : 1024;
            CurrentDevice = device;
            operationComplete = false;
            this.NumException = 0;
        }

        protected void StartLoadState()
        {
            this.State.LoadStructCycle();
        }

        protected void OperationFail()
        {
            this.operationComplete = false;
            this.NumException = 0xFF;
            this.OnOperationComplete();
        }

        protected void OnOperationComplete()
        {
            // completeAction is set only by Perform, so this must not run before Perform has been
            // called.
            this.completeAction(this.NumException);
        }

        protected void SetCmd()
        {
            string cmdString = this.CmdStr;
            // Each char is cast to a byte, which keeps only its low 8 bits, and a zero byte is
            // appended as a terminator; "GETDIR" becomes 7 bytes.
            var charCmd = cmdString.ToCharArray();
            var cmdArray = new byte[charCmd.Length + 1];
            for (int i = 0; i < cmdArray.Length; i++)
            {
                if (i >= charCmd.Length)
                {
                    cmdArray[i] = 0x00;
                }
                else
                {
                    cmdArray[i] = (byte)charCmd[i];
                }
            }

            var structCmd = new SomeStruct();
            structCmd.InitStruct(cmdArray);
            this.Cmd.Value = structCmd;
            // Command words go to address 0x5000 and up, split into writes of at most slotLen
            // words.
            this.Cmd.Slots = OperatorHelpClasses.SetSlots(structCmd.Values, 0x5000, this.slotLen);
            this.Cmd.SaveStruct();
        }

        protected virtual void ReadState()
        {
            var states = GetStatesStrings();
            // An empty reply returns without removing the state queries or calling back, so the
            // operation stays pending until a later read.
            if (states.Length == 0) return;
            State.RemoveStructQueries();
            if (CheckState(states))
            {
                // The sixth word of the reply holds the data length that ReadData and
                // GetDataString use.
                dataLen = Convert.ToUInt16(states[5]);
                Data.LoadStruct();
            }
            else
            {
                this.operationComplete = false;
                this.OnOperationComplete();
            }
        }

        protected string[] GetStatesStrings()
        {
            var reqBytes = new List<char>();
            var bytes = Unicon.Common.Connection.Common.TOBYTES(this.State.Value.StateVal, false);
            foreach (var bt in bytes)
            {
                // Reading stops at the first zero byte.
                if (bt == 0x00) break;
                reqBytes.Add((char)bt);
            }

            // Both spaces and colons separate words, and runs of separators yield no empty
            // entries, so word indexes ignore how many separators sit between values.
            var stringWords = new string(reqBytes.ToArray()).Split(new[] { ' ', ':' }, StringSplitOptions.RemoveEmptyEntries);
            return stringWords;
        }

        protected bool CheckState(string[] states)
        {
            int result;
            // The second word is the status. A failed parse leaves result at 0, which is then
            // reported as 0xFF, while a parsed non-zero code such as 12 is reported as 12.
            if (int.TryParse(states[1], out result) && result == 0)
            {
                NumException = 0;
                return true;
            }
            NumException = result != 0 ? result : 0xFF;
            return false;
        }

        protected string GetDataString(byte[] readBytes)
        {
            List<char> mesage = new List<char>();
            // Zero bytes are skipped wherever they occur instead of ending the text; readBytes
            // must hold at least dataLen bytes.
            for (int i = 0; i < dataLen; i++)
            {
                if (readBytes[i] != 0x00)
                {
                    mesage.Add((char)readBytes[i]);
                }
            }

            return new string(mesage.ToArray());
        }
    }

    public static class OperatorHelpClasses
    {
        public static List<Device.slot> SetSlots(ushort[] values, ushort startAdress, int slotLen)
        {
            List<Device.slot> slots = new List<Device.slot>();
            // An array that fits in one slot is written as a single slot; each slot's end address
            // is its start plus its word count.
            if (values.Length <= slotLen)
            {
                var slot = new Device.slot(startAdress, (ushort)(startAdress + values.Length)) { Value = values };
                slots.Add(slot);
            }
            else
            {
                // Example with slotLen 64 and 130 words from 0x5000: two full slots cover
                // 0x5000–0x5040 and 0x5040–0x5080, then a residue slot 0x5080–0x5082 holds the
                // last 2 words.
                int slotCount = values.Length / slotLen;
                int residue = values.Length % slotLen;
                ushort startValuesAdress = startAdress;
                for (int i = 0; i < slotCount; i++)
                {
                    var slot = new Device.slot(startValuesAdress, (ushort) (startValuesAdress + slotLen)) {
                      Value = values.Skip(i * slotLen).Take(slotLen).ToArray() };
                    slots.Add(slot);
                    startValuesAdress += (ushort) slotLen;
                }

                if (residue > 0)
                {
                    var slot = new Device.slot(startValuesAdress, (ushort) (startValuesAdress + residue)) {
                      Value = values.Skip(slots.Count * slotLen).Take(residue).ToArray() };
                    slots.Add(slot);
                }
            }

            return slots;
        }
    }

    /// <summary>
    /// Команда
    /// </summary>
    public class CmdStruct : StructBase
    {
        /// <summary>
        /// 0x100 words, exactly the span from 0x5000 up to the state area at 0x5100.
        /// </summary>
        public const ushort LEN_USHORT = 0x0100;

        [Layout(0, Count = LEN_USHORT)]
        private ushort[] _cmdVal;

        public ushort[] CmdVal { get => this._cmdVal; set => this._cmdVal = value; }
    }

    /// <summary>
    /// Состояние
    /// </summary>
    public class StateStruct : StructBase
    {
        /// <summary>
        /// 0x80 words, read from 0x5100.
        /// </summary>
        public const ushort LEN_USHORT = 0x0080;

        [Layout(0, Count = LEN_USHORT)]
        private ushort[] _stateVal;

        public ushort[] StateVal { get => this._stateVal; set => this._stateVal = value; }
    }

    /// <summary>
    /// Данные
    /// </summary>
    public class DataStruct : StructBase
    {
        /// <summary>
        /// 0x400 words, i.e. 2048 bytes, which matches the chunk size used by the file read and
        /// write commands.
        /// </summary>
        public const ushort LEN_USHORT = 0x0400;

        [Layout(0, Count = LEN_USHORT)]
        private ushort[] _dataVal;

        public ushort[] DataVal { get => this._dataVal; set => this._dataVal = value; }
    }
}
