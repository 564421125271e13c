/*
 * Models one controller reached over Modbus as a set of memory entities, each bound to a fixed
 * register start address and passed 64 as its last argument. The constructor that takes a Modbus
 * object stores it through the MB setter, which subscribes to its completion event, and then
 * builds the entities. The node-view members return constant values for the tree display.
 * LoadVersion requests a version slot for the current device number, and GetJournal builds a
 * zero-filled journal entity whose slots are derived from its own contents.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Runtime.InteropServices;

using System.ComponentModel;
using System.Xml.Serialization;
using SYREDOR.Devices;
using SYREDOR.Devices.MemoryEntityClasses;
using SYREDOR.Devices.Structures;
using SYREDOR.Framework.Properties;
using SYREDOR.Forms.Queries;
using SYREDOR.Interfaces;
using SYREDOR.MBServer;
using SYREDOR.MLK10.Structures;
using SYREDOR.Kl.Structures;

namespace SYREDOR.MLK10
{
    public class MLK10 : Device, IDeviceView, INodeView
    {
        #region [Diagnostic Memory Entities]
        private MemoryEntity<UIORam> _uioRam;
        private MemoryEntity<Clock> _clock;
        private MemoryEntity<SysErr> _sysErr;
        #endregion [Diagnostic Memory Entities]

        #region [Configuration Memory Entities]
        private MemoryEntity<MemConfigRS232> _configRS232;
        private MemoryEntity<MemConfigRS485> _configRS485;
        private MemoryEntity<MemConfigRequest> _configRequest;
        #endregion [Configuration Memory Entities]

        #region [Periphery Memory Entities]
        private MemoryEntity<AnalogExtConfig> _periphery;
        #endregion [Periphery Memory Entities]

        #region [Query Memory Entities]
        private MemoryEntity<SomeStruct> _querys;
        #endregion [Query Memory Entities]

        #region [Ctor's]
        /// <summary>
        /// Sets only the version flag: MB and every memory entity stay null, and a later MB
        /// assignment does not create them, because the setter never calls InitStructures.
        /// </summary>
        public MLK10()
        {
            HaveVersion = true;
        }
        /// <summary>
        /// MB is assigned before InitStructures, so the event handler is attached before any entity
        /// exists. A null mb is ignored by the setter, but the entities are still built.
        /// </summary>
        public MLK10(Modbus mb)
        {
            HaveVersion = true;
            this.MB = mb;
            this.InitStructures();
        }
        #endregion [Ctor's]

        #region [Properties]
        [XmlIgnore,
        TypeConverter(typeof(RussianExpandableObjectConverter))]
        public override Modbus MB
        {
            get { return mb; }
            // A null value is ignored and the current Modbus is kept. Each non-null assignment
            // adds another handler, so assigning the same object twice makes mb_CompleteExchange
            // run twice per exchange, and a previously assigned Modbus keeps its subscription.
            set
            {
                if (value == null)
                    return;
                this.mb = value;
                this.mb.CompleteExchange += this.mb_CompleteExchange;
            }
        }
        #endregion [Properties]
        /// <summary>
        /// Each call replaces every entity with a new one, giving it a display name, this device as
        /// owner, a start address and 64.
        /// </summary>
        private void InitStructures()
        {
            this._uioRam = new MemoryEntity<UIORam>("RAM ввода-вывода", this, 0x01F0, 64);
            this._clock = new MemoryEntity<Clock>("Часы реального времени", this, 0x0260, 64);
            this._sysErr = new MemoryEntity<SysErr>("Системные ошибки", this, 0x0270, 64);
            this._configRS232 = new MemoryEntity<MemConfigRS232>("RS-232", this, 0x1000, 64);
            this._configRS485 = new MemoryEntity<MemConfigRS485>("RS-485", this, 0x1008, 64);
            this._configRequest = new MemoryEntity<MemConfigRequest>("Запросы к модулям", this, 0x1010, 64);
            this._periphery = new MemoryEntity<AnalogExtConfig>("Конфигурация аналогового канала", this, 0x1500, 64);
            this._querys = new MemoryEntity<SomeStruct>("Обмены", this, 0x0000, 64);
        }
        #region [INodeView]
        [Browsable(false)]
        [XmlIgnore]
        public Type ClassType
        {
            get { return typeof(MLK10); }
        }
        [Browsable(false)]
        [XmlIgnore]
        public bool ForceShow
        {
            get { return false; }
        }
        [Browsable(false)]
        [XmlIgnore]
        public System.Drawing.Image NodeImage
        {
            get { return Resources.mlk; }
        }
        [Browsable(false)]
        public string NodeName
        {
            get { return "МЛК10"; }
        }
        [Browsable(false)]
        [XmlIgnore]
        public INodeView[] ChildNodes
        {
            // A new empty array is returned on each read, so the node never has children.
            get { return new INodeView[0]; }
        }
        [Browsable(false)]
        [XmlIgnore]
        public bool Deletable
        {
            get { return true; }
        }
        #endregion [INodeView]
        #region [Memory Entities]
        public MemoryEntity<UIORam> UioRam
        {
            get { return this._uioRam; }
        }
        public MemoryEntity<Clock> Clock
        {
            get { return this._clock; }
        }
        public MemoryEntity<SysErr> SysErr
        {
            get { return this._sysErr; }
        }
        public MemoryEntity<MemConfigRS232> ConfigRs232
        {
            get { return this._configRS232; }
        }
        public MemoryEntity<MemConfigRS485> ConfigRs485
        {
            get { return this._configRS485; }
        }
        public MemoryEntity<MemConfigRequest> ConfigRequest
        {
            get { return this._configRequest; }
        }
        public MemoryEntity<AnalogExtConfig> Periphery
        {
            get { return this._periphery; }
        }
        #endregion [Memory Entities]
        #region [Public members]
        /// <summary>
        /// The deviceObj argument is not used. The 500 ms sleep blocks the calling thread before
        /// the read starts. The key is "version" followed by the device number, so device 5 gives
        /// "version5".
        /// </summary>
        public override void LoadVersion(object deviceObj)
        {
            Thread.Sleep(500);
            this.LoadSlot(DeviceNumber, new slot(0x1F00, 0x1F18), "version" + DeviceNumber, this);
        }
        /// <summary>
        /// Slot values are joined in list order, so slots of 2 and 3 words give one 5-word array.
        /// An empty list gives an empty array.
        /// </summary>
        public ushort[] GetValues(List<slot> slots)
        {
            List<ushort> rezult = new List<ushort>();
            foreach (slot s in slots)
            {
                rezult.AddRange(s.Value);
            }
            return rezult.ToArray();
        }

        #endregion [Public members]

        /// <summary>
        /// Builds a journal entity with zeroed contents: the buffer holds length records, each the
        /// size of JournalRep, so length 10 gives 10 * 13 words.
        /// </summary>
        public MemoryEntity<Journal> GetJournal(string name, int length, ushort startAddress)
        {
            Journal journal = new Journal(length);
            // The word count is doubled because each 16-bit word takes 2 bytes, and the new byte
            // array holds only zeros.
            journal.InitStruct(new byte[length * new JournalRep().GetValues().Length * 2]);
            MemoryEntity<Journal> entity = new MemoryEntity<Journal>(name, this, startAddress, 64);
            // The slots are computed from the zeroed journal words beginning at startAddress, so
            // they cover the whole buffer; Values is then filled from the same GetValues call.
            entity.Slots = QueriesForm.SetSlots(journal.GetValues(), startAddress);
            entity.Value = journal;
            entity.Values = journal.GetValues();
            return entity;
        }
    }
}
