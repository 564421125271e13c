/*
 * Base for write operations. The data block is written first, and its success triggers the command
 * write; state is then polled and parsed as for reads. Any failed step ends in OperationFail.
 */
using SYREDOR.Devices.MemoryEntityClasses;
using SYREDOR.Devices.Structures;

namespace SYREDOR.Devices.FileOperationsForFileSharing
{
    internal abstract class OperatorWriteBase : Operator
    {
        protected OperatorWriteBase(Device device) : base(device)
        {
            this.Cmd = new MemoryEntity<SomeStruct>(this.CmdStr, device, 0x5000, this.slotLen);
            this.Cmd.AllWriteOk += HandlerHelper.CreateReadArrayHandler(StartLoadState);
            this.Cmd.AllWriteFail += HandlerHelper.CreateReadArrayHandler(OperationFail);

            this.State = new MemoryEntity<StateStruct>(this.StateQeryName, device, 0x5100, this.slotLen);
            this.State.AllReadOk += HandlerHelper.CreateReadArrayHandler(ReadState);
            this.State.AllReadFail += HandlerHelper.CreateReadArrayHandler(OperationFail);

            this.Data = new MemoryEntity<DataStruct>(this.DataQeryName, device, 0x5200, this.slotLen);
            // Finishing the data write is what sends the command, so the data is always on the
            // device before the command that refers to it.
            this.Data.AllWriteOk += HandlerHelper.CreateReadArrayHandler(this.SetCmd);
            this.Data.AllWriteFail += HandlerHelper.CreateReadArrayHandler(OperationFail);
        }

        protected abstract void WriteData();

        public abstract void Perform(System.Action<int> complete, object inData);
    }
}
