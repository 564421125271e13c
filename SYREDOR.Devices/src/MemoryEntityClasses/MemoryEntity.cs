using System;
using System.Collections.Generic;
using System.Linq;
using SYREDOR.Devices.StructHelperClasses.Interfaces;
using SYREDOR.MBServer;
using Unicon.Common.Connection;
using Unicon.Common.Connection.Queries;

namespace SYREDOR.Devices.MemoryEntityClasses
{
    /// <summary>
    /// Структура в памяти устройства, читаемая и записываемая по слотам запросами устройства
    /// </summary>
    public class MemoryEntity<T> where T : IStruct, IStructInit, new()
    {
        private readonly string _name;
        private readonly Device _device;
        private readonly int _id;
        private Modbus _modbus;
        private ushort[][] _read;
        private bool[] _written;

        public event MemoryEntityOperationComplite AllReadOk;
        public event MemoryEntityOperationComplite AllReadFail;
        public event MemoryEntityOperationComplite AllWriteOk;
        public event MemoryEntityOperationComplite AllWriteFail;
        public event MemoryEntityOperationComplite ReadOk;
        public event MemoryEntityOperationComplite ReadFail;
        public event MemoryEntityOperationComplite WriteOk;
        public event MemoryEntityOperationComplite WriteFail;

        public MemoryEntity(string name, Device device, int start, int slotLen = 64)
        {
            _name = name;
            _device = device;
            // Один счётчик на все типы структур: сущности с одним именем (две конфигурации часов)
            // различаются в именах запросов.
            _id = System.Threading.Interlocked.Increment(ref MemoryEntityNumber.Last);
            Value = new T();
            object slots = Value.GetSlots((ushort)start, Value.GetStructInfo(slotLen).SlotsArray, slotLen);
            Slots = slots is Device.slot[] array ? array.ToList() : new List<Device.slot> { (Device.slot)slots };
        }

        public T Value { get; set; }

        /// <summary>Слова последнего чтения или записи</summary>
        public ushort[] Values { get; set; }

        public List<Device.slot> Slots { get; set; }

        public void LoadStruct() => LoadStruct(_device.DefaultTimeSpan);

        public void LoadStruct(TimeSpan span)
        {
            StartRead();
            for (int i = 0; i < Slots.Count; i++)
                _device.LoadSlot(_device.DeviceNumber, Slots[i], ReadName(i), _device, span);
        }

        public void LoadStructCycle() => LoadStructCycle(_device.DefaultTimeSpan);

        public void LoadStructCycle(TimeSpan span)
        {
            StartRead();
            for (int i = 0; i < Slots.Count; i++)
                _device.LoadSlotCycle(_device.DeviceNumber, Slots[i], ReadName(i), span, 10, _device);
        }

        public void SaveStruct() => SaveStruct(_device.DefaultTimeSpan);

        public void SaveStruct(TimeSpan span) => Save(i => _device.SaveSlot(_device.DeviceNumber, Slots[i], WriteName(i), _device, span));

        public void SaveStruct6() => Save(i => _device.SaveSlot6(_device.DeviceNumber, Slots[i], WriteName(i), _device));

        public void RemoveStructQueries()
        {
            for (int i = 0; i < Slots.Count; i++)
            {
                _device.MB.RemoveQuery(ReadName(i));
                _device.MB.RemoveQuery(WriteName(i));
            }
        }

        private string ReadName(int slot) => string.Format("{0} {1}_{2}", _name, slot, _id);

        private string WriteName(int slot) => string.Format("{0} запись {1}_{2}", _name, slot, _id);

        private void StartRead()
        {
            Listen();
            _read = new ushort[Slots.Count][];
        }

        private void Save(Action<int> saveSlot)
        {
            Listen();
            Values = Value.GetValues();
            _written = new bool[Slots.Count];
            int offset = 0;
            for (int i = 0; i < Slots.Count; i++)
            {
                Slots[i].Value = Values.Skip(offset).Take(Slots[i].Size).ToArray();
                offset += Slots[i].Size;
                saveSlot(i);
            }
        }

        /// <summary>Слушает обмены текущего Modbus устройства (его можно заменить)</summary>
        private void Listen()
        {
            if (_modbus == _device.MB)
                return;
            if (_modbus != null)
                _modbus.CompleteExchange -= OnCompleteExchange;
            _modbus = _device.MB;
            _modbus.CompleteExchange += OnCompleteExchange;
        }

        private void OnCompleteExchange(object sender, Query query)
        {
            bool failed = query.fail > 0 || query.error;
            for (int i = 0; i < Slots.Count; i++)
            {
                if (query.name == ReadName(i) && _read != null)
                {
                    if (failed)
                    {
                        _read = new ushort[Slots.Count][];
                        ReadFail?.Invoke(this);
                        AllReadFail?.Invoke(this);
                        return;
                    }
                    _read[i] = Common.TOWORDS(query.readBuffer, true);
                    ReadOk?.Invoke(this);
                    if (_read.All(words => words != null))
                    {
                        Values = _read.SelectMany(words => words).ToArray();
                        _read = new ushort[Slots.Count][];
                        Value.InitStruct(Common.TOBYTES(Values, false));
                        AllReadOk?.Invoke(this);
                    }
                    return;
                }
                if (query.name == WriteName(i) && _written != null)
                {
                    if (failed)
                    {
                        _written = null;
                        WriteFail?.Invoke(this);
                        AllWriteFail?.Invoke(this);
                        return;
                    }
                    _written[i] = true;
                    WriteOk?.Invoke(this);
                    if (_written.All(done => done))
                    {
                        _written = null;
                        AllWriteOk?.Invoke(this);
                    }
                    return;
                }
            }
        }
    }

    /// <summary>
    /// Последний номер сущности памяти
    /// </summary>
    internal static class MemoryEntityNumber
    {
        public static int Last;
    }

    /// <summary>
    /// Обработчики событий памяти, выполняемые в потоке владельца, если он - элемент управления
    /// </summary>
    public static class HandlerHelper
    {
        public static MemoryEntityOperationComplite CreateReadArrayHandler(Action action) => sender => action();

        public static MemoryEntityOperationComplite CreateReadArrayHandler(object owner, Action action)
        {
            Action run = CreateActionHandler(owner, action);
            return sender => run();
        }

        public static MemoryEntityOperationComplite CreateHandler(object owner, Action action) => CreateReadArrayHandler(owner, action);

        public static Action CreateActionHandler(object owner, Action action) => () =>
        {
            if (!(owner is System.Windows.Forms.Control control) || !control.IsHandleCreated)
                action();
            else if (!control.IsDisposed)
                control.BeginInvoke(action);
        };
    }
}
