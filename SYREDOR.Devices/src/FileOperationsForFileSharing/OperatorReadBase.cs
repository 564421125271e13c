/*
 * Base for read operations. It wires the command write, the state poll and the data read so that
 * each success starts the next step, and any failure ends in OperationFail.
 */
using SYREDOR.Devices.MemoryEntityClasses;
using SYREDOR.Devices.Structures;

namespace SYREDOR.Devices.FileOperationsForFileSharing
{
    internal abstract class OperatorReadBase : Operator
    {
        protected OperatorReadBase(Device device) : base(device)
        {
            // CmdStr and the query names are overrides called during base construction, before the
            // derived constructor body runs, so they see derived fields at their defaults.
            this.Cmd = new MemoryEntity<SomeStruct>(this.CmdStr, device, 0x5000, this.slotLen);
            this.Cmd.AllWriteOk += HandlerHelper.CreateReadArrayHandler(StartLoadState);
            this.Cmd.AllWriteFail += HandlerHelper.CreateReadArrayHandler(OperationFail);

            this.State = new MemoryEntity<StateStruct>(this.StateQeryName, device, 0x5100, this.slotLen);
            this.State.AllReadOk += HandlerHelper.CreateReadArrayHandler(ReadState);
            this.State.AllReadFail += HandlerHelper.CreateReadArrayHandler(OperationFail);

            this.Data = new MemoryEntity<DataStruct>(this.DataQeryName, device, 0x5200, this.slotLen);
            // A successful data read goes to the subclass's ReadData, which decides whether to
            // issue another command.
            this.Data.AllReadOk += HandlerHelper.CreateReadArrayHandler(ReadData);
            this.Data.AllReadFail += HandlerHelper.CreateReadArrayHandler(OperationFail);
        }

        protected abstract void ReadData();

        public abstract void Perform(System.Action<int> complete, object inData);
    }
}
