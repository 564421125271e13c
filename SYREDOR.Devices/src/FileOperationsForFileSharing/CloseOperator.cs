/*
 * Closes a file on the device. The descriptor given to Perform is sent as a FILECLOSE command, and
 * the device state area is polled. The status code in the state reply alone decides the result
 * passed to the callback, and no data area is read.
 */
namespace SYREDOR.Devices.FileOperationsForFileSharing
{
    using System;

    using SYREDOR.Devices.MemoryEntityClasses;
    using SYREDOR.Devices.MemoryEntityClasses.FileOperations;
    using SYREDOR.Devices.Structures;

    internal class CloseOperator : OperatorReadBase
    {
        private int _descriptor;

        public CloseOperator(Device device)
            : base(device)
        {
        }

        public override string CmdStr
        {
            get { return string.Format("FILECLOSE {0}", this._descriptor); }
        }

        protected override string StateQeryName
        {
            get { return "CloseFileState"; }
        }

        protected override string DataQeryName
        {
            get { return "CloseFileData"; }
        }

        public override void Perform(Action<int> complete, object inData)
        {
            this.completeAction = complete;
            // The descriptor must be set before SetCmd, because SetCmd reads CmdStr to build the
            // command bytes.
            this._descriptor = Convert.ToInt32(inData);
            this.SetCmd();
        }

        protected override void ReadState()
        {
            // Unlike the base ReadState, success finishes here instead of loading the data area.
            var states = GetStatesStrings();
            if (states.Length == 0) return;
            State.RemoveStructQueries();
            this.operationComplete = CheckState(states);
            this.OnOperationComplete();
        }

        protected override void ReadData()
        {
        }
    }
}
