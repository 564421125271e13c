/*
 * Wraps one Modbus channel for one addressed device. It turns register ranges (slots) into Query
 * objects with a Modbus function code, queues them on the Modbus, and gets their completions back
 * through mb_CompleteExchange. That handler tracks whether the device answers and, for version and
 * port reads, copies the read words into the matching slot and raises the ok/fail event pair. A
 * typical sequence is LoadVersion or LoadPort, then InitVersion or InitPort once the ok event
 * fires, which parses the slot words into DeviceInfo. Query names embed DeviceNumber, so
 * completions only match while the number is unchanged. The device also writes and reads its
 * settings as XML, and two static flags are shared by all devices.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Xml;
using System.Xml.Serialization;
using SYREDOR.Interfaces;
using SYREDOR.MBServer;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;
using Unicon.Common.Configuration;
using Unicon.Common.Connection;
using Unicon.Common.Connection.Exceptions;
using Unicon.Common.Connection.Queries;
using Unicon.Common.DependencyInjection;
using Unicon.Common.Interfaces;

namespace SYREDOR.Devices
{
    /// <summary>
    /// Carries the port number before and after a PortNum change; NewNumber is the number reported
    /// by the replacement connection, which is not necessarily the value that was requested.
    /// </summary>
    public class PortNumberChangedEventArgs : EventArgs
    {
        int _oldNumber;
        int _newNumber;

        public int OldNumber { get => _oldNumber; set => _oldNumber = value; }
        
        public int NewNumber { get => _newNumber; set => _newNumber = value; }

        public PortNumberChangedEventArgs(int oldValue, int newValue)
        {
            _oldNumber = oldValue;
            _newNumber = newValue;
        }
    }
    
    public class Device : INodeSerializable, IDisposable, IDeviceInfo
    {
        private DeviceDlgInfo _dlgInfo;
        string _caption = String.Empty;
        byte _deviceNumber;
        /// <summary>
        /// Assign through MB rather than directly, because the MB setter is what subscribes
        /// mb_CompleteExchange to the channel's completions.
        /// </summary>
        protected Modbus mb;
        /// <summary>
        /// Flipped by mb_CompleteExchange on each completed exchange, and also set directly by
        /// SetStartConnectionState, IsConnect and FromXml; only the flips at the top of
        /// mb_CompleteExchange raise DeviceConnectStateChanged.
        /// </summary>
        private bool _isConnect;
        /// <summary>
        /// Backing store for DeviceType, DeviceVersion and DevicePlant; InitVersion replaces this
        /// instance, so those properties then reflect what was read from the device.
        /// </summary>
        private DeviceInfo _info = new DeviceInfo();
        
        public event DeviceNumberChangedHandler DeviceNumberChanged;
        public event PortNumberChangedHandler PortNumberChanged;
        public event Action ConnectionModeChanged;
        public static event Action SignaturesStateChanged;
        /// <summary>
        /// _versionOk/_versionFail fire after a "version" read completes, the Task pair after a
        /// "version on task" read, and _portOk/_portFail after a LoadPort read.
        /// </summary>
        public event Handler _versionOk;
        public event Handler _versionFail;
        public event Handler _versionTaskOk;
        public event Handler _versionTaskFail;
        public event Handler _portOk;
        public event Handler _portFail;
        public event Action<Device> DeviceConnectStateChanged;
        /// <summary>
        /// Registers 0x500 up to but not including 0x510, giving 16 words; LoadVersion and
        /// LoadVersionTask read it and InitVersion parses it.
        /// </summary>
        public Device.slot _infoSlot = new Device.slot(0x500, 0x510);
        /// <summary>
        /// Registers 0x5D0 up to 0x5E0, also 16 words; LoadPort reads it and InitPort parses it.
        /// </summary>
        private Device.slot _portSlot = new Device.slot(0x5d0, 0x5e0);

        public DeviceDlgInfo DeviceDlgInfo
        {
            get => _dlgInfo;
            set
            {
                // ConnectionModeChanged is raised only when an earlier info object exists, its
                // mode flag differs from the new one, and MB has an RTU connection; the very first
                // assignment never raises it.
                if ((_dlgInfo != null) && _dlgInfo.IsConnectionMode != value.IsConnectionMode)
                {
                    _dlgInfo = value;
                    if (ConnectionModeChanged != null && MB.RtuConnection != null)
                        ConnectionModeChanged();
                }
                else
                {
                    _dlgInfo = value;
                }
            }
        }

        public Device()
        {
        }

        public Device(Modbus mb)
        {
            // Goes through the MB setter so that the completion handler is subscribed.
            MB = mb;
            _deviceNumber = 0;
        }

        public string Caption
        {
            get { return _caption; }
            set
            {
                // A null caption is stored as an empty string, so ToXml always has text to write.
                _caption = string.IsNullOrEmpty(value) ? String.Empty : value;
            }
        }

        [Description("Адрес устройства по Modbus")]
        [Category("Общие")]
        [DisplayName("Адрес")]
        public virtual byte DeviceNumber
        {
            get { return _deviceNumber; }
            set
            {
                // The event fires on every assignment, even when the number is unchanged. Pending
                // queries keep names built from the old number, so their completions no longer
                // match the name checks in mb_CompleteExchange.
                byte old = _deviceNumber;
                _deviceNumber = value;

                if (DeviceNumberChanged != null)
                    DeviceNumberChanged(this, old, _deviceNumber);
            }
        }

        [Browsable(false)]
        public virtual DeviceInfo Info
        {
            get { return _info; }
            set { _info = value; }
        }

        [XmlIgnore]
        [TypeConverter(typeof(RussianExpandableObjectConverter))]
        [DisplayName("Протокол")]
        [Description("Параметры протокола Мр-сеть")]
        [Category("Общие")]
        public virtual Modbus MB
        {
            get { return mb; }
            set
            {
                try
                {
                    mb = value;
                }
                catch (InvalidPortException e)
                {
                    throw e;
                }
                // Each assignment adds one more subscription and nothing here removes it, so
                // assigning the same instance twice delivers each completion twice; FromXml
                // detaches the handler right after assigning.
                if (mb != null)
                {
                    mb.CompleteExchange += mb_CompleteExchange;
                }
            }
        }

        [Description("Номер порта")]
        [Category("Общие")]
        [DisplayName("Порт")]
        public int PortNum
        {
            // Reads through MB.RtuConnection, so both MB and its RTU connection must be non-null.
            get { return MB.RtuConnection.PortNum; }
            set
            {
                int oldVal = MB.RtuConnection.PortNum;
                // The old port is closed only when the Modbus reports it as valid, and this
                // happens before the replacement connection is created.
                if (MB.IsPortInvalid == false)
                {
                    MB.RtuConnection.Close();
                }
                MB.RtuConnection = RtuConnectionResolver.CreateRtuConnectionByPortNum(value);
                // Read back from the new connection, so the event reports the number actually in
                // use.
                int newVal = MB.RtuConnection.PortNum;
                PortNumberChangedEventArgs e = new PortNumberChangedEventArgs(oldVal,newVal);
                PortNumberChanged?.Invoke(this, e);
            }
        }
        [Browsable(false)]
        public bool IsActive
        {
            get { return mb.IsActive; }
        }

        [XmlIgnore]
        [Browsable(false)]
        public bool HaveVersion { get; set; }

        public bool IsConnect
        {
            get { return _isConnect; }
            set { _isConnect = value; }
        }

        /// <summary>
        /// Static, so the setting applies to every device at once.
        /// </summary>
        public static void SetAutiloadSetpoint(bool value)
        {
            _autoLoadConfig = value;
        }

        public static bool AutoloadConfig
        {
            get { return _autoLoadConfig; }
        }

        public static void SetEnableSignatures(bool value)
        {
            _isEnableSignatures = value;
            // Subscribers are notified on every call, even when the value is unchanged.
            SignaturesStateChanged?.Invoke();
        }

        public static bool IsEnableSignatures
        {
            get { return _isEnableSignatures; }
        }

        #region Private, protected and public methods

        /// <summary>
        /// Zero by default; the SaveSlot variants treat an explicit zero span as a request for this
        /// default.
        /// </summary>
        public TimeSpan DefaultTimeSpan { get; set; } = new TimeSpan(0,0,0,0,0);
        /// <summary>
        /// A device added in connection mode starts as connected, one added offline as not connected,
        /// whatever the link.
        /// </summary>
        public void SetStartConnectionState(bool connectionMode)
        {
            _isConnect = connectionMode;
        }

        /// <summary>
        /// Blocks the calling thread for 50 ms when the XmlConfig feature is on and 500 ms
        /// otherwise, then queues a one-shot read of _infoSlot. The completion is matched by name,
        /// for example "version5" for device 5.
        /// </summary>
        public virtual void LoadVersion(object deviceObj)
        {
            if (FeaturesConfigHelpers.IsEnabled(FeaturesConfig.XmlConfig))
            {
                Thread.Sleep(50);
            }
            else
            {
                Thread.Sleep(500);
            }
            LoadSlot(DeviceNumber, _infoSlot, "version" + DeviceNumber, deviceObj);
        }
        
        public virtual void LoadVersionTask(object deviceObj)
        {
            // The shared static flag is cleared before queuing, so it stays false until the
            // "version on task" completion sets it from the query's error flag.
            Modbus.VersionReadSuccess = false;
            if (FeaturesConfigHelpers.IsEnabled(FeaturesConfig.XmlConfig))
            {
                Thread.Sleep(50);
            }
            else
            {
                Thread.Sleep(500);
            }
            LoadSlot(DeviceNumber, _infoSlot, "version on task" + DeviceNumber, deviceObj);
        }

        public void LoadPort(object deviceObj)
        {
            // No delay here, unlike LoadVersion; the completion stores the words in _portSlot and
            // raises _portOk or _portFail.
            LoadSlot(DeviceNumber, _portSlot, "LoadPort"+DeviceNumber, deviceObj);
        }

        public void MakeQueryQuick(string qname)
        {
            Query q = MB.GetQuery(qname);
            if (q!=null)
            {
                // new TimeSpan(1000) is 1000 ticks, or 0.1 ms. Each Make* method does nothing when
                // the Modbus has no query with that name.
                q.raiseSpan = new TimeSpan(1000);
            }
        }

        public void MakeQuerySpan(string qname, TimeSpan ff)
        {
            Query q = MB.GetQuery(qname);
            if (q != null)
            {
                q.raiseSpan = ff;
            }
        }

        public void MakeQuerySlow(string qname)
        {
            Query q = MB.GetQuery(qname);
            if (q != null)
            {
                // Two seconds between raises; the overload below takes the number of seconds
                // instead.
                q.raiseSpan = new TimeSpan(0, 0, 2);
            }
        }

        public void MakeQuerySlow(string qname, int seconds)
        {
            Query q = MB.GetQuery(qname);
            if (q != null)
            {
                q.raiseSpan = new TimeSpan(0, 0, seconds);
            }
        }
        
        private void RaiseDeviceConnectStateChanged()
        {
            DeviceConnectStateChanged?.Invoke(this);
        }
        
        /// <summary>
        /// Runs for every exchange the Modbus completes, not only this device's queries. The first
        /// block tracks connectivity; the name checks then pick out this device's version and port
        /// reads.
        /// </summary>
        protected internal virtual void mb_CompleteExchange(object sender, Query query)
        {
            // A failed exchange marks the device disconnected and a successful one marks it
            // connected; the event is raised only on an actual change.
            if (query.fail > 0)
            {
                if (_isConnect)
                {
                    _isConnect = false;
                    RaiseDeviceConnectStateChanged();
                }
            }
            else
            {
                if (!_isConnect)
                {
                    _isConnect = true;
                    RaiseDeviceConnectStateChanged();
                }
            }
            // Names are compared with the current DeviceNumber, so "version on task3" and
            // "version3" fall into different branches.
            if (query.name == "version on task" + DeviceNumber)
            {
                // Overwrites _isConnect from query.error without raising
                // DeviceConnectStateChanged, and mirrors the result into the static
                // Modbus.VersionReadSuccess.
                Modbus.VersionReadSuccess = _isConnect = !query.error;
                // Cleared on failure here; on success RaiseReverse also sets it and copies the
                // read buffer into the slot before raising the ok event.
                _infoSlot.Loaded = query.fail == 0ul;
                RaiseReverse(query, _versionTaskOk, _versionTaskFail, ref _infoSlot);
            }

            if (query.name == "version" + DeviceNumber) //modbus версия тип
            {
                _isConnect = !query.error;
                _infoSlot.Loaded = query.fail == 0ul;
                RaiseReverse(query, _versionOk, _versionFail, ref _infoSlot);
            }
            if (query.name == "LoadPort" + DeviceNumber)
            {
                _isConnect = !query.error;
                _portSlot.Loaded = query.fail == 0ul;
                RaiseReverse(query, _portOk, _portFail, ref _portSlot);
            }
        }

        public void LoadVersionOk()
        {
            _versionOk?.Invoke(this);
        }

        public void InitVersion()
        {
            try
            {
                // Parses the 16 version words into a new DeviceInfo. _info is replaced before the
                // compatibility check, so the new info is kept even if the check below throws.
                _info = DeviceInfo.GetVersion(_infoSlot.Value);
                IDeviceVersion d = this as IDeviceVersion;
                // The check runs only when HaveVersion is set and this object also implements
                // IDeviceVersion.
                if (HaveVersion && d != null)
                {
                    var count = d.Versions.Count - 1;
                    var seps = new [] {"-"};
                    List<string> onlyNumbers = new List<string>();
                    // Example: a last entry "v1.5-r2.10" splits into "v1.5" and "r2.10", which
                    // lose their letters to become "1.5" and "2.10"; the last piece gives 2.1.
                    var t = d.Versions[count].Split(seps, StringSplitOptions.RemoveEmptyEntries);
                    foreach (string s in t)
                    {
                        var stringWithoutLetters = s.Where(simbol => !char.IsLetter(simbol)).Aggregate("", (current, simbol) => current + simbol);
                        onlyNumbers.Add(stringWithoutLetters);
                    }
                    count = onlyNumbers.Count - 1;
                    // Invariant culture makes "." the decimal separator. Values are compared as
                    // decimals, so "2.10" counts as less than "2.9".
                    double db = Convert.ToDouble(onlyNumbers[count], CultureInfo.InvariantCulture);
                    var str = _info.Version.Where(s => !char.IsLetter(s)).Aggregate("", (current, s) => current + s);
                    double bd = Convert.ToDouble(str, CultureInfo.InvariantCulture);
                    // Example: a device version of "3.0a" becomes 3.0, which is greater than 2.1,
                    // so the warning box is shown.
                    if (bd > db)
                    {
                        MessageBox.Show("Данная версия Bastion config22 может работать некорректно с подключенным устройством, нужно обновить Bastion config22", "Внимание", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    }
                }
            }
            catch(Exception)
            {}
        }

        public void InitPort()
        {
            // Unlike InitVersion, this fills the existing _info in place rather than replacing it.
            DeviceInfo.GetPortConnection(_portSlot.Value, _info);
        }

        public async Task<bool> LoadSlotAsync(byte device, slot qslot, string qname, object deviceObj)
        {
            // Takes its slot and function from the same values as LoadSlot but does not clear
            // qslot.Loaded. The returned bool comes from the query's ResultAwaiter task.
            QueryAsync query = CreateQueryAsync(device, qslot, qname, 4, 10, DefaultTimeSpan, false, deviceObj);
            mb.AddQuery(query);
            return await query.ResultAwaiter.Task;
        }

        public void LoadSlot(byte device, slot qslot, string qname, object deviceObj)
        {
            // Function 4 reads input registers; priority is 10, the query is one-shot, and the
            // delay is DefaultTimeSpan.
            mb.AddQuery(CreateQuery(device, qslot, qname, 4, 10, DefaultTimeSpan, false, deviceObj));
        }
        
        public void LoadSlot(byte device, slot qslot, string qname, object deviceObj, TimeSpan span)
        {
            mb.AddQuery(CreateQuery(device, qslot, qname, 4, 10, span, false, deviceObj));
        }

        public void LoadBitSlot(byte device, slot qslot, string qname, object deviceObj)
        {
            // Same as LoadSlot but with function 1, which reads coils.
            mb.AddQuery(CreateQuery(device, qslot, qname, 1, 10, DefaultTimeSpan, false, deviceObj));
        }

        protected int GetIndex(string qname, string pattern)
        {
            int index = -1;
            // The pattern text is inserted as a regex and the match is not anchored. For example,
            // "setpoint3_7" with the pattern "setpoint" matches.
            Match match = Regex.Match(qname, pattern + @"(?<index>\d+)_\d+");

            if (match.Success)
            {
                // Takes the digits before the underscore, which is 3 in the example; the result is
                // -1 when nothing matches.
                index = Convert.ToInt32(match.Result("${index}"));
            }
            return index;
        }

        /// <summary>
        /// Uses the same regex as GetIndex, so it is true exactly when GetIndex would not return
        /// -1.
        /// </summary>
        protected bool IsIndexQuery(string qname, string pattern) => Regex.IsMatch(qname, pattern + @"(?<index>\d+)_\d+");

        protected void OnLoadIndexQuery(Query query, slot[] indexSlots, int cnt, string qname, IndexHandler indexOk, IndexHandler indexFail)
        {
            int index = GetIndex(query.name, qname);

            // The failure branch is taken only when a failure handler is supplied. When indexFail
            // is null, a failed query goes to the else branch and its read buffer is still written
            // into the slot.
            if (query.fail > 0 && indexFail != null)
            {
                indexFail(this, index);
            }
            else
            {
                // The index parsed from the query name selects which slot receives the converted
                // words.
                indexSlots[index].Value = Common.TOWORDS(query.readBuffer, true);

                indexOk?.Invoke(this, index);
            }
        }

        protected void OnSaveIndexQuery(Query query, string qname, IndexHandler indexOk, IndexHandler indexFail)
        {
            int index = GetIndex(query.name, qname);

            if (query.fail > 0 && indexFail != null)
            {
                indexFail(this, index);
            }
            else
            {
                indexOk?.Invoke(this, index);
            }
        }

        //дискретные входы
        public void LoadBitSlotCycle(byte device, slot qslot, string qname, TimeSpan span, ushort priority, object deviceObj)
        {
            // CreateBitsQuery marks the query as a bit read; it repeats because bCycle is true,
            // with span as its raise interval.
            Query query = CreateBitsQuery(device, qslot, qname, 1, priority, span, true, deviceObj);
            query.raiseSpan = span;
            query.priority = priority;

            mb.AddQuery(query);
        }

        //дискретные входы
        public void LoadBitsCycle(byte device, slot qslot, string qname, TimeSpan span, ushort priority, object deviceObj)
        {
            Query query = CreateBitsQuery(device, qslot, qname, 1, priority, span, true, deviceObj);
            query.raiseSpan = span;
            query.priority = priority;

            mb.AddQuery(query);
        }

        /// <summary>
        /// Function 5 writes a single coil using a one-word buffer, 0x00FF for true and 0 for
        /// false. The task is returned without being awaited here.
        /// </summary>
        public Task<bool> SetBitAsync(byte device, ushort dataStart, bool bit, string qname, object deviceObj, TimeSpan span = new TimeSpan())
        {
            QueryAsync query = new QueryAsync
            {
                name = qname,
                device = device,
                deviceObj = deviceObj,
                func = 5,
                priority = 10,
                dataStart = dataStart,
                raiseSpan = span,
                writeBuffer = bit ? new ushort[] { 0x00FF } : new ushort[] { 0x0000 },
            };
            
            mb.AddQuery(query);
            return query.ResultAwaiter.Task;
        }

        /// <summary>
        /// Same query as SetBitAsync, built as a plain Query, so no result task is available.
        /// </summary>
        public void SetBit(byte device, ushort dataStart, bool bit, string qname, object deviceObj, TimeSpan span = new TimeSpan())
        {
            Query query = new Query
            {
                name = qname,
                device = device,
                deviceObj = deviceObj,
                func = 5,
                priority = 10,
                dataStart = dataStart,
                raiseSpan = span,
                writeBuffer = bit ? new ushort[] { 0x00FF } : new ushort[] { 0x0000 },
            };
            
            mb.AddQuery(query);
        }

        /// <summary>
        /// writeBuffer takes the slot's Value array itself, not a copy, so the query and the slot
        /// share the same memory.
        /// </summary>
        protected QueryAsync CreateQueryAsync(byte device, slot qslot, string qname, byte func, ushort priority,
            TimeSpan timeSpan, bool isCycle, object deviceObj)
        {
            QueryAsync q = new QueryAsync
            {
                name = qname,
                device = device,
                deviceObj = deviceObj,
                func = func,
                priority = priority,
                dataStart = qslot.Start,
                raiseSpan = timeSpan,
                bCycle = isCycle,
                writeBuffer = qslot.Value,
                globalSize = qslot.Size
            };
            return q;
        }

        protected Query CreateQuery(byte device, slot qslot, string qname, byte func, ushort priority,
            TimeSpan timeSpan, bool isCycle, object deviceObj)
        {
            Query query = new Query();
            query.name = qname;
            query.device = device;
            query.deviceObj = deviceObj;
            query.func = func;
            query.priority = priority;
            query.dataStart = qslot.Start;
            query.raiseSpan = timeSpan;
            query.bCycle = isCycle;
            // Loaded is cleared when the query is queued. It becomes true again only when a Raise
            // variant or the completion handler marks it.
            qslot.Loaded = false;
            query.writeBuffer = qslot.Value;
            query.globalSize = qslot.Size;

            return query;
        }

        protected Query CreateBitsQuery(byte device, slot qslot, string qname, byte func, ushort priority,
          TimeSpan timeSpan, bool isCycle, object deviceObj)
        {
            Query query = new Query();
            query.name = qname;
            query.device = device;
            query.deviceObj = deviceObj;
            query.func = func;
            query.priority = priority;
            query.raiseSpan = timeSpan;
            query.bCycle = isCycle;
            query.dataStart = qslot.Start;
            
            // This flag is the only difference from CreateQuery, apart from when Loaded is
            // cleared.
            query.isReadBits = true;

            query.writeBuffer = qslot.Value;
            query.globalSize = qslot.Size;

            qslot.Loaded = false;

            return query;
        }

        public void SaveSlot(byte device, slot qslot, string qname, object deviceObj, TimeSpan span = new TimeSpan())
        {
            // Example: with DefaultTimeSpan at 200 ms, omitting span or passing zero gives 200 ms,
            // while passing 1 s gives 1 s. Function 16 writes multiple registers from the slot's
            // Value.
            var useDefaultSpan = span == DefaultTimeSpan || span == TimeSpan.Zero;
            mb.AddQuery(CreateQuery(device, qslot, qname, 16, 10, useDefaultSpan ? DefaultTimeSpan : span, false, deviceObj));
        }
        
        /// <summary>
        /// Function 6 writes a single register, always with DefaultTimeSpan.
        /// </summary>
        public void SaveSlot6(byte device, slot qslot, string qname, object deviceObj)
        {
            mb.AddQuery(CreateQuery(device, qslot, qname, 6, 10, DefaultTimeSpan, false, deviceObj));
        }
        
        public void SaveSlot6TimeSpan(byte device, slot qslot, string qname, object deviceObj, TimeSpan span = new TimeSpan())
        {
            var useDefaultSpan = span == DefaultTimeSpan || span == TimeSpan.Zero;
            mb.AddQuery(CreateQuery(device, qslot, qname, 6, 10, useDefaultSpan ? DefaultTimeSpan : span, false, deviceObj));
        }

        /// <summary>
        /// Function 5 writes a single coil from the slot, always with DefaultTimeSpan.
        /// </summary>
        public void SaveSlot5(byte device, slot qslot, string qname, object deviceObj)
        {
            mb.AddQuery(CreateQuery(device, qslot, qname, 5, 10, DefaultTimeSpan, false, deviceObj));
        }
        
        public void SaveSlot5TimeSpan(byte device, slot qslot, string qname, object deviceObj, TimeSpan span = new TimeSpan())
        {
            var useDefaultSpan = span == DefaultTimeSpan || span == TimeSpan.Zero;
            mb.AddQuery(CreateQuery(device, qslot, qname, 5, 10, useDefaultSpan ? DefaultTimeSpan : span, false, deviceObj));
        }
        

        /// <summary>
        /// A repeating read with function 4 at the caller's priority and interval.
        /// </summary>
        public void LoadSlotCycle(byte device, slot qslot, string qname, TimeSpan span, ushort priority, object deviceObj)
        {
            Query query = CreateQuery(device, qslot, qname, 4, priority, span, true, deviceObj);
            mb.AddQuery(query);
        }

        /// <summary>
        /// Chooses the fail or ok handler from the query's fail count, without touching any slot.
        /// </summary>
        protected void Raise(Query query, Handler evOk, Handler evFail)
        {
            if (query.fail > 0)
            {
                evFail?.Invoke(this);
            }
            else
            {
                if (evOk != null && query.fail == 0) 
                    evOk(this);
            }
        }

        /// <summary>
        /// On success, converts the read buffer with TOWORDS(..., true), stores it in the slot and
        /// marks it loaded before evOk runs; with a null slot only evOk is raised.
        /// </summary>
        public void Raise(Query query, Handler evOk, Handler evFail, ref slot loadSlot)
        {
            if (query.fail > 0)
            {
                evFail?.Invoke(this);
            }
            else
            {
                if (query.fail != 0) 
                    return;

                if (loadSlot != null)
                {
                    loadSlot.Loaded = true;
                    loadSlot.Value = Common.TOWORDS(query.readBuffer, true);

                    evOk?.Invoke(this);
                }
                else
                {
                    evOk?.Invoke(this);
                }
            }
        }

        /// <summary>
        /// Like the ref-slot Raise, except that after the data is stored, a true error flag raises
        /// evFail even though the exchange itself succeeded.
        /// </summary>
        protected void Raise(Query query, Handler evOk, Handler evFail, ref slot loadSlot, bool error)
        {
            if (query.fail > 0)
            {
                evFail?.Invoke(this);
            }
            else
            {
                if (query.fail != 0) 
                    return;
                
                if (loadSlot != null)
                {
                    loadSlot.Loaded = true;
                    loadSlot.Value = Common.TOWORDS(query.readBuffer, true);
                    
                    if (!error)
                    {
                        evOk?.Invoke(this);
                    }
                    else
                    {
                        evFail?.Invoke(this);
                    }
                        
                }
                else
                {
                    evOk?.Invoke(this);
                }
            }
        }
        
        /// <summary>
        /// Differs from Raise in passing false to Common.TOWORDS; mb_CompleteExchange uses it for
        /// the version and port slots.
        /// </summary>
        protected void RaiseReverse(Query query, Handler evOk, Handler evFail, ref slot loadSlot)
        {
            if (query.fail > 0)
            {
                evFail?.Invoke(this);
            }
            else
            {
                if (query.fail != 0) 
                    return;
                if (loadSlot != null)
                {
                    loadSlot.Loaded = true;
                    loadSlot.Value = Common.TOWORDS(query.readBuffer, false);
                }

                evOk?.Invoke(this);
            }
        }

        public DataProviderContainer ToDataProviderContainer()
        {
            DataProviderContainer result = new DataProviderContainer();
            // Picks a TCP provider from the socket's remote endpoint when networking is enabled,
            // and an RTU provider over the current connection otherwise; both use DeviceNumber.
            if (mb.NetworkEnabled)
            {
                result.DataProvider = StaticContainer.Container.Resolve<IDataProviderFactory>().CreateDataProviderTcp(mb.Socket.RemoteEndPoint as System.Net.IPEndPoint, DeviceNumber);
            }
            else
            {
                result.DataProvider = StaticContainer.Container.Resolve<IDataProviderFactory>().CreateDataProviderRtu(mb.RtuConnection, DeviceNumber);
            }
            return result;
        }
        #endregion

        #region Сериализация

        /// <summary>
        /// The Modbus element is written only when mb is set, but DeviceDlgInfo must be non-null,
        /// because its XML is always appended.
        /// </summary>
        public virtual XmlElement ToXml(XmlDocument doc)
        {
            XmlElement device = doc.CreateElement("Device");
            if (mb != null)
            {
                XmlElement modBus = mb.ToXml(doc);
                device.AppendChild(modBus);
            }

            XmlElement isconnect = doc.CreateElement("IsConnect");
            isconnect.InnerText = IsConnect.ToString();
            device.AppendChild(isconnect);

            XmlElement addres = doc.CreateElement("Number");
            addres.InnerText = DeviceNumber.ToString();
            device.AppendChild(addres);

            XmlElement devType = doc.CreateElement("DeviceType");
            devType.InnerText = DeviceType;
            device.AppendChild(devType);

            XmlAttribute type = doc.CreateAttribute("Type");
            // Records the runtime type, so a subclass is saved under its own name; FromXml does
            // not read this attribute.
            type.InnerText = GetType().ToString();
            device.Attributes.Append(type);

            XmlElement devPlant = doc.CreateElement("Plant");
            devPlant.InnerText = DevicePlant;
            device.AppendChild(devPlant);

            XmlElement devVers = doc.CreateElement("DeviceVers");
            devVers.InnerText = DeviceVersion;
            device.AppendChild(devVers);
            
            XmlElement caption = doc.CreateElement("Caption");
            caption.InnerText = Caption;
            device.AppendChild(caption);
            
            XmlElement dlg = DeviceDlgInfo.ToXml(doc);
            device.AppendChild(dlg);
            
            return device;
        }

        public virtual void FromXml(XmlElement element)
        {
            var isDisabled = false;
            // Children are matched by element name, so their order does not matter and unknown
            // names are ignored.
            foreach (XmlElement node in element.ChildNodes)
            {
                switch (node.Name)
                {
                    case "IsConnect":
                        // bool.Parse accepts "True" and "False" as written by ToXml.
                        IsConnect = bool.Parse(node.InnerText);
                        break;
                    case "DeviceType":
                        DeviceType = node.InnerText;
                        break;
                    case "Caption":
                        Caption = node.InnerText;
                        break;
                    case "Number":
                        // Goes through the setter, so DeviceNumberChanged is raised while loading.
                        DeviceNumber = Convert.ToByte(node.InnerText);
                        break;
                    case "Modbus":
                        Modbus md = new Modbus();
                        try
                        {
                            // A SocketException is recorded and reported after the loop; an
                            // InvalidPortException is rethrown, but only after the finally block
                            // below has run.
                            md.FromXml(node);
                        }
                        catch (InvalidPortException e)
                        {
                            throw e;
                        }
                        catch (System.Net.Sockets.SocketException)
                        {
                            isDisabled = true;
                        }
                        finally
                        {
                            // The finally block assigns MB even when loading failed, and the
                            // handler that the setter just subscribed is then removed again.
                            MB = md;   
                            MB.CompleteExchange -= mb_CompleteExchange;
                        }
                        break;
                    case "DeviceVers":
                        DeviceVersion = node.InnerText;
                        break;
                    // Created when missing, then filled in place from the node.
                    case nameof(DeviceDlgInfo):
                        if (this.DeviceDlgInfo == null)
                            this.DeviceDlgInfo = new DeviceDlgInfo();
                        this.DeviceDlgInfo.FromXml(node);
                        break;
                    case "Plant":
                        DevicePlant = node.InnerText;
                        break;
                }
            }

            // Reported once, after all children have been processed, so DeviceNumber already holds
            // the loaded value.
            if (isDisabled)
            {
                string message = string.Format("Для устройства {0} не удалось восстановить подключение",DeviceNumber);
                MessageBox.Show(message);
            }
        }

        public void Dispose()
        {
            // Requires MB to be set; the Modbus is disposed together with the device.
            MB.Dispose();
        }

        [Description("Устройствo")]
        [Category("Атрибуты")]
        [DisplayName("Устройство")]
        public virtual string DeviceType
        {
            // These three properties read and write _info, so their values change whenever
            // InitVersion replaces it.
            get { return _info.Type; }
            set { _info.Type = value; }
        }

        [Description("Версия устройства")]
        [Category("Атрибуты")]
        [DisplayName("Версия")]
        public virtual string DeviceVersion
        {
            get { return _info.Version; }
            set { _info.Version = value; }
        }

        [Description("Версия прошивки")]
        [Category("Атрибуты")]
        [DisplayName("Прошивка")]
        public virtual string DevicePlant
        {
            get { return _info.Plant; }
            set { _info.Plant = value; }
        }

        #endregion

        #region [Vars]

        /// <summary>
        /// Static defaults shared by every device: automatic config loading starts on and
        /// signatures start off.
        /// </summary>
        static bool _autoLoadConfig = true;
        static bool _isEnableSignatures = false;

        /// <summary>
        /// A register range from Start up to but not including End, with a Value buffer of Size
        /// words. Queries read into it and write from it.
        /// </summary>
        public class slot
        {
            ushort _start;
            ushort _end;
            ushort _size;

            public ushort Start
            {
                get { return _start; }
            }
            public ushort End
            {
                get { return _end; }
            }
            public ushort Size
            {
                get { return _size; }
            }

            public ushort[] Value { get; set; }

            public bool Loaded { get; set; } = false;

            public slot(ushort start, ushort end)
            {
                ApplicationException e = new ApplicationException("Стартовый адрес должен быть меньше конечного");
                // End must be strictly greater than start. Example: (0x500, 0x510) gives Size 16,
                // while equal addresses throw.
                if (!(end > start))
                {
                    throw e;
                }
                _start = start;
                _end = end;
                _size = (ushort)(end - start);
                Value = new ushort[_size];
            }

            /// <summary>
            /// Leaves the range at zero and Value null.
            /// </summary>
            public slot() {}

            public void Copy(slot newSlot)
            {
                newSlot._start = _start;
                newSlot._end = _end;
                newSlot._size = _size;
                // Copies the array reference, so both slots share the same Value array.
                newSlot.Value = Value;
                newSlot.Loaded = Loaded;
            }

            public static void InitSlots(slot[] qslots, ushort start, ushort blockSize, int count)
            {
                for (int i = 0; i < count; i++)
                {
                    // Arguments are evaluated left to right, so start is read before it is
                    // advanced. Example: start 0x100, blockSize 0x10 and count 2 give
                    // [0x100,0x110) and [0x110,0x120).
                    qslots[i] = new slot(start, (start += blockSize));
                }
            }
        }

        /// <summary>
        /// Wraps the given array without copying it. Size is set from its length at construction
        /// and can later be changed independently of the indexer.
        /// </summary>
        public class SlotArray
        {
            slot[] _slots;

            public slot this[int index]
            {
                get { return _slots[index]; }
                set { _slots[index] = value; }
            }

            public SlotArray(slot[] slots)
            {
                _slots = slots;
                Size = slots.Length;
            }

            public int Size { get; set; }

            public slot GetSlot(int index)
            {
                return this[index];
            }
        }

        #endregion
    }
}
