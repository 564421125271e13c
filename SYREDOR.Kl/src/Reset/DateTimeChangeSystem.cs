/*
 * Watches one device word at address 2058 through two Modbus queries and reports back through two
 * events. When a read returns a nonzero value, the class raises ReturnSystem, sets the publication
 * flags and starts a "DT" query. When the value is zero, it raises LoadCompleted with the value in
 * the message. Completed exchanges store their QueryResult, and Load and Write reach the Modbus
 * instance only through those stored results.
 */
using SYREDOR.MBServer;
using SYREDOR.MBServer.Queries;
using SYREDOR.MBServer.Queries.Structures;

namespace SYREDOR.Kl.Reset
{
    public class DateTimeChangeSystem
    {
        /*
         * 5 — первый бит: установка времени;
           1 — второй бит: чтение времени и первая публикация;
           2 — третий бит: вторая публикация;
           3 — четвёртый бит — общее разрешение публикаций.
         */
        private ushort[] _dtChangeSystem;
        public delegate void DTChangeEventHandler(string mes);
        public event DTChangeEventHandler LoadCompleted;
        public event DTChangeEventHandler ReturnSystem;

        private QueryResult _rDCResult;
        private QueryResult _wDCResult;
        
        //нет памяти при пост загрузке
        public DateTimeChangeSystem(Modbus mb)
        {
            // Four words, one per flag listed above, all starting at zero.
            _dtChangeSystem = new ushort[4];

            // Both queries name the same word at 2058 but have separate completion handlers, so
            // read and write results are stored apart.
            QueryStruct rTDC = mb.Query<ushort>("DTChangeSystem", 2058, 1, 0, this);
            rTDC.CompleteExchange += RTDC_CompleteExchange;

            QueryStruct wTDC = mb.Query<ushort>("DTChangeSystem", 2058, 1, 0, this);
            wTDC.CompleteExchange += WTDC_CompleteExchange; 
        }

        private void RTDC_CompleteExchange(object sender, QueryResult result)
        {
            this._rDCResult = result;
            Exchange e = new Exchange(result.Mb);
            ushort? changeData;
            // Uses the decoded Ushorts when any arrived; otherwise it decodes the first value from
            // the raw bytes at offset 0. A null from that decoding compares unequal to 0 and takes
            // the nonzero branch.
            changeData = this._rDCResult.Ushorts.Length > 0 ? this._rDCResult.Ushorts[0] : e.GetFromBytes((object)ushort.MinValue, result.StringBytes, 0);
            // On a nonzero value, the first three flags are cleared and the fourth is set before
            // the DT query is sent right away.
            if (changeData != 0)
            {
                OnReturnDateTime("- Запись has started!");
                this._dtChangeSystem[0] = 0;
                this._dtChangeSystem[1] = 0;
                this._dtChangeSystem[2] = 0;
                this._dtChangeSystem[3] = 1;
                this.Write();
            }
            else
            {
                OnLoadCompleted("- Чтение has returned message: " + changeData + "\n");
            }

        }

        //нет памяти при пост загрузке
        public void Load()
        {
            // Throws NullReferenceException until the read exchange has completed once, because
            // _rDCResult is set only in RTDC_CompleteExchange.
            this._rDCResult.Mb.Query("DT", this);
        }

        public void Write()
        {
            (this._wDCResult ?? this._rDCResult).Mb.Query("DT", this);
        }
        
        private void WTDC_CompleteExchange(object sender, QueryResult result)
        {
            // Stored so that Write can reach the Modbus instance. Write is usable only after a
            // read or write exchange has completed once.
            _wDCResult = result;
            if (_wDCResult.Bytes != null)
            {
                OnReturnDateTime("- " + _wDCResult.MessageString + "\n");
            }
        }


        protected virtual void OnLoadCompleted(string message)
        {
            DTChangeEventHandler handler = this.LoadCompleted;
            if (handler == null)
                return;
            handler(message);
        }

        protected virtual void OnReturnDateTime(string mes)
        {
            DTChangeEventHandler handler = this.ReturnSystem;
            if (handler == null)
                return;
            handler(mes);
        }


    }
}
