/*
 * Requests a session number from the device. Perform writes GETNUMBER, and the base class checks
 * the state reply and loads the data area. ReadData then parses the text into a ushort before
 * calling back.
 */
namespace SYREDOR.Devices.MemoryEntityClasses.FileOperations
{
    using System;

    using SYREDOR.Devices.Structures;
    using System.Linq;

    internal class SessionNumberOperator : OperatorReadBase
    {
        private ushort _sessionNumber;

        public SessionNumberOperator(Device device)
            : base(device)
        {
        }

        public override string CmdStr
        {
            get
            {
                return "GETNUMBER";
            }
        }

        protected override string StateQeryName
        {
            get
            {
                return "GetNumberState";
            }
        }

        protected override string DataQeryName
        {
            get
            {
                return "GetNumberData";
            }
        }

        /// <summary>
        /// Reads 0 until the current Perform has completed successfully.
        /// </summary>
        public ushort SessionNumber
        {
            get
            {
                if (this.operationComplete)
                {
                    return this._sessionNumber;
                }

                return 0x0000;
            }
        }

        public override void Perform(Action<int> complete, object inData)
        {
            completeAction = complete;

            this.operationComplete = false;

            this.SetCmd();
        }

        protected override void ReadData()
        {
            var readBytes = Unicon.Common.Connection.Common.TOBYTES(Data.Value.DataVal, false).Take(dataLen).ToArray();
            var mesage = GetDataString(readBytes);

            // The data text must be a decimal number from 0 to 65535, or Convert.ToUInt16 throws.
            this._sessionNumber = Convert.ToUInt16(mesage);
            this.operationComplete = true;
            this.OnOperationComplete();
        }
    }
}
