/*
 * Collects a fixed number of consecutive readings from a MemoryEntity so they can be averaged.
 * Start sets the target count, makes a new list and makes the entity read its structure every 500
 * ms. Each successful read appends a copy and raises IncIndex. When the count is reached, the
 * cyclic queries stop and Tick is raised, and ValueList then holds the collected samples.
 */
using System;
using System.Collections.Generic;
using SYREDOR.Devices.StructHelperClasses.Interfaces;
using SYREDOR.Devices.MemoryEntityClasses;
using Unicon.Common.Connection;

namespace SYREDOR.Forms.MeasuringClasses
{
    public class AveragerCount<T> where T : IStruct, IStructInit, new()
    {
        private List<T> _list;
        private int _count;

        public int Count
        {
            get { return _count; }
            set { _count = value; }
        }

        public List<T> ValueList
        {
            get { return _list; }
        }

        private MemoryEntity<T> _memoryEntity;
        private int _index;

        public event Action Tick;

        public event Action IncIndex;

        public AveragerCount(MemoryEntity<T> memoryEntity)
        {
            _memoryEntity = memoryEntity;
            _list = new List<T>();
            // The handler stays attached for the object's life, so any AllReadOk of this entity
            // appends a sample, even one that arrives before Start.
            _memoryEntity.AllReadOk +=_memoryEntity_AllReadOk;
        }

        private void _memoryEntity_AllReadOk(object sender)
        {
            // Each reading is kept as a copy: the entity reads into the same Value every time.
            T sample = new T();
            sample.InitStruct(Common.TOBYTES(_memoryEntity.Value.GetValues(), false));
            _list.Add(sample);
            _index++;
            if (IncIndex != null)
                IncIndex();
            // The test is equality: if Count is set to a value the index has already passed, the
            // cycle is not stopped here and Tick is not raised.
            if (_index == _count)
            {
                this._memoryEntity.RemoveStructQueries();
                if (Tick != null)
                    Tick();
            }
        }

        public void MemoryEntityRemove()
        {
            this._memoryEntity.RemoveStructQueries();
        }

        public void Start(int count)
        {
            _count = count;
            // Start makes a new list instead of clearing the old one, so a list taken earlier from
            // ValueList keeps its old samples.
            _list = new List<T>();
            _index = 0;
            this._memoryEntity.LoadStructCycle(new TimeSpan(0,0,0,0,500));
        }
    }
}
