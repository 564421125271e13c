/*
 * Asks the device for its current directory. Perform writes GETDIR, and the base class polls the
 * state area and then loads dataLen bytes of the data area. ReadData stores the text before the
 * callback runs.
 */
namespace SYREDOR.Devices.FileOperationsForFileSharing
{
    using System;
    using System.IO;
    using System.Linq;

    using SYREDOR.Devices.MemoryEntityClasses;
    using SYREDOR.Devices.MemoryEntityClasses.FileOperations;
    using SYREDOR.Devices.Structures;

    internal class DirectoryOperator : OperatorReadBase
    {
        private string _directory;

        /// <summary>
        /// Returns an empty string until the latest Perform has completed, because Perform clears
        /// the completion flag.
        /// </summary>
        public string Directory
        {
            get
            {
                if (this.operationComplete)
                {
                    return _directory;
                }

                return string.Empty;
            }
        }

        public override string CmdStr
        {
            get { return "GETDIR"; }
        }

        protected override string StateQeryName
        {
            get { return "StateGetDir"; }
        }

        protected override string DataQeryName
        {
            get { return "Directory"; }
        }

        public DirectoryOperator(Device device)
            : base(device)
        {
        }

        public override void Perform(Action<int> complete, object data)
        {
            this.completeAction = complete;
            this.operationComplete = false;
            this.SetCmd();
        }

        protected override void ReadData()
        {
            var readBytes = Unicon.Common.Connection.Common.TOBYTES(Data.Value.DataVal, false).Take(dataLen).ToArray();
            // Every "/" is removed, not only leading or trailing ones; for example "/logs/"
            // becomes "logs".
            _directory = GetDataString(readBytes).Replace("/", "");
            this.operationComplete = true;
            this.OnOperationComplete();
        }
    }
}
