/*
 * Wires the memory areas for commands that send data first. The data area is written, and its
 * successful write triggers SetCmd. The command write then starts state polling, and ReadState
 * decides the next step. Any failed transfer ends through OperationFail with code 0xFF.
 */
namespace SYREDOR.Devices.MemoryEntityClasses.FileOperations
{
    using SYREDOR.Devices.Structures;
    using System;

    internal abstract class OperatorWriteBase : Operator
    {
        protected OperatorWriteBase(Device device)
            : base(device)
        {
            Cmd = new MemoryEntity<SomeStruct>(CmdStr, device, 0x5000, slotLen);
            Cmd.AllWriteOk += HandlerHelper.CreateReadArrayHandler(this.StartLoadState);
            Cmd.AllWriteFail += HandlerHelper.CreateReadArrayHandler(this.OperationFail);

            State = new MemoryEntity<StateStruct>(this.StateQeryName, device, 0x5100, slotLen);
            State.AllReadOk += HandlerHelper.CreateReadArrayHandler(this.ReadState);
            State.AllReadFail += HandlerHelper.CreateReadArrayHandler(this.OperationFail);

            Data = new MemoryEntity<DataStruct>(this.DataQeryName, device, 0x5200, slotLen);
            // This handler sends the command after each data block, so the data always reaches the
            // device before the command that describes it.
            Data.AllWriteOk += HandlerHelper.CreateReadArrayHandler(this.SetCmd);
            Data.AllWriteFail += HandlerHelper.CreateReadArrayHandler(this.OperationFail);
        }

        protected abstract void WriteData();

        public abstract void Perform(Action<int> complete, object inData);
    }
}
