/*
 * Reads the device's oscillogram journal one record at a time through a write-then-read handshake.
 * StartReadJournal writes record number 0 to the refresh entity, and a successful write triggers a
 * read of the journal entity. Each successful read either stores a numbered copy of the record and
 * writes the next number, or, when the record is empty, ends the loop with AllJournalReadOk. A
 * failed read or refresh write raises ReadJournalFail, and no further number is written.
 */
using System;
using System.Collections.Generic;
using SYREDOR.Devices.MemoryEntityClasses;
using SYREDOR.Devices.Structures;
using SYREDOR.MR5.v70.Oscilloscope.Structures;

namespace SYREDOR.MR5.v70.Oscilloscope.Loaders
{
    public class OscJournalLoader
    {
        private readonly MemoryEntity<OscJournalStructV70> _oscJournal;
        private readonly MemoryEntity<OneWordStruct> _refreshOscJournal;
        /// <summary>
        /// Number of the next record to request, which is also how many records have been kept
        /// since the last start.
        /// </summary>
        private int _recordNumber;
        private readonly List<OscJournalStructV70> _oscRecords;
        private readonly MemoryEntityOperationComplite _readRecordDelegate;
        private readonly MemoryEntityOperationComplite _failDelegate;
        private readonly MemoryEntityOperationComplite _loadRecordDelegate;
        public event Action ReadRecordOk;
        public event Action ReadJournalFail;
        public event Action AllJournalReadOk;


        public OscJournalLoader(MPZ03 device)
        {
            _oscRecords = new List<OscJournalStructV70>();
            _oscJournal = device.OscJournal70;
            // The handlers are kept in fields so that Close can remove exactly these
            // subscriptions.
            _readRecordDelegate = HandlerHelper.CreateReadArrayHandler(this, ReadRecord);
            _failDelegate = HandlerHelper.CreateReadArrayHandler(this, FailReadOscJournal);
            _oscJournal.AllReadOk += _readRecordDelegate;
            _oscJournal.AllReadFail += _failDelegate;
            _refreshOscJournal = device.RefreshOscJournalV70;
            // Each successful number write starts a read of the journal record for that number.
            _loadRecordDelegate = HandlerHelper.CreateReadArrayHandler(this,_oscJournal.LoadStruct);
            _refreshOscJournal.AllWriteOk += _loadRecordDelegate;
            _refreshOscJournal.AllWriteFail += _failDelegate;
        }

        public int RecordNumber { get { return _recordNumber; } }
        public List<OscJournalStructV70> OscRecords { get { return _oscRecords; } }

        private void FailReadOscJournal()
        {
            if (ReadJournalFail != null)
                ReadJournalFail.Invoke();
        }

        private void UpdateNumber()
        {
            // Writing the number starts the next round of the handshake; its completion arrives
            // through the refresh entity's write events.
            _refreshOscJournal.Value.Word = (ushort)_recordNumber;
            _refreshOscJournal.SaveStruct6();
        }

        public object[] GetRecord { get { return _oscJournal.Value.GetRecord; } }

        private void ReadRecord()
        {
            // A record counts as empty when its SizeReference is 0 or its ready flag is nonzero;
            // the first such record ends the journal read.
            if (!_oscJournal.Value.IsEmpty)
            {
                // Cloned because Value is overwritten by the next read; the clone keeps its number.
                var record = _oscJournal.Value.Clone<OscJournalStructV70>();
                record.RecordIndex = RecordNumber;
                OscRecords.Add(record);
                _recordNumber = RecordNumber + 1;
                UpdateNumber();
                if (ReadRecordOk != null)
                {
                    ReadRecordOk.Invoke();
                }
            }
            else
            {
                if (AllJournalReadOk != null) AllJournalReadOk.Invoke(); 
            }
            
        }

        public void StartReadJournal()
        {
            // Restarts the numbering at 0 but keeps records from earlier reads; Reset is what
            // clears the list.
            _recordNumber = 0;
            UpdateNumber();
        }

        internal void Reset()
        {
            // Clears the kept records without touching the record number, which StartReadJournal
            // resets.
            _oscRecords.Clear();
        }

        public void Close()
        {
            _oscJournal.RemoveStructQueries();
            _refreshOscJournal.RemoveStructQueries();
            // As OscPageLoader.Close: a closed loader no longer follows the device's journal reads.
            _oscJournal.AllReadOk -= _readRecordDelegate;
            _oscJournal.AllReadFail -= _failDelegate;
            _refreshOscJournal.AllWriteOk -= _loadRecordDelegate;
            _refreshOscJournal.AllWriteFail -= _failDelegate;
        }
    }
}
