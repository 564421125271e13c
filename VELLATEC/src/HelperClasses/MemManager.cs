using System.Collections.Generic;
using System.Linq;

namespace VELLATEC.HelperClasses
{
    /// <summary>
    /// One allocation: its address in its own region (DATA or CODE), its size in words and, for
    /// data, the value last read from the device.
    /// </summary>
    internal class MemObject
    {
        public MEMTYPE Type;
        public string Name;
        public int Addr;
        public int Size;
        public int Value;
    }

    /// <summary>
    /// Lays out a program: DATA (variables) and CODE (blocks) are counted separately from 0, each
    /// allocation following the previous one of its region. Names need not be unique (blocks all
    /// allocate under the segment name), so nothing is merged.
    /// </summary>
    internal class MemManager
    {
        private readonly List<MemObject> _objects = new List<MemObject>();
        private int _dataAddr;
        private int _codeAddr;

        public MemObject Allocate(MEMTYPE type, int size, string name)
        {
            var obj = new MemObject { Type = type, Name = name, Size = size };
            if (type == MEMTYPE.DATA)
            {
                obj.Addr = _dataAddr;
                _dataAddr += size;
            }
            else
            {
                obj.Addr = _codeAddr;
                _codeAddr += size;
            }
            _objects.Add(obj);
            return obj;
        }

        /// <summary>
        /// The first variable of that name, or null: pins address only variables.
        /// </summary>
        public MemObject FindObject(string name)
        {
            return _objects.FirstOrDefault(o => o.Type == MEMTYPE.DATA && o.Name == name);
        }

        public void Clear()
        {
            _objects.Clear();
            _dataAddr = 0;
            _codeAddr = 0;
        }

        /// <summary>
        /// The highest data word used, or -1 when there are no variables.
        /// </summary>
        public int GetMaxRamAddress()
        {
            return _objects.Where(o => o.Type == MEMTYPE.DATA && o.Size > 0).Select(o => o.Addr + o.Size - 1).DefaultIfEmpty(-1).Max();
        }

        /// <summary>
        /// Takes each variable's value from the device RAM image, word Addr.
        /// </summary>
        public void UpdateVol(ushort[] ram)
        {
            foreach (var obj in _objects.Where(o => o.Type == MEMTYPE.DATA && o.Addr < ram.Length))
            {
                obj.Value = ram[obj.Addr];
            }
        }

        /// <summary>
        /// The same for the discrete devices, whose caller has already turned 0x80 into 1.
        /// </summary>
        public void DiskretUpdateVol(ushort[] ram)
        {
            UpdateVol(ram);
        }
    }
}
