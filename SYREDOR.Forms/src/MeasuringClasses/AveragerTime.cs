/*
 * Batches items into time windows and hands each batch to Tick subscribers. The first Add starts a
 * stopwatch, and every Add appends its item. The first Add made after timeout milliseconds raises
 * Tick while the list still holds the whole window, including that item, and then clears the list
 * and restarts the timing. Exceptions thrown inside Add, including those from Tick handlers, are
 * shown to the user. After repeated failures the owning form, if one was given, is closed.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Windows.Forms;

namespace SYREDOR.Forms.MeasuringClasses
{
    public class AveragerTime<T>
    {
        private const string ERROR_MESSAGE = "Ошибка усреднения измеренных величин\n";
        private const string INFO_ERR = "Невозможно расситать усредненные значения измеряемых величин. Проверьте правильность подключенного устройства. Текущее окно измерений будет закрыто.";
        private readonly List<T> _list;
        private readonly Stopwatch _stopwatch;
        private readonly int _timeout;
        private bool _start;
        private Form _form;
        private int _counter;

        public event Action Tick;

        public List<T> ValueList
        {
            get { return _list; }
        }
        /// <summary>
        /// Sets how many error message boxes are shown before the closing warning takes over. The
        /// counter is reset only after a window completes.
        /// </summary>
        private int MAX_COUNT_ERR = 3;

        public AveragerTime(int timeout)
        { 
            _timeout = timeout;
            _stopwatch = new Stopwatch();
            _list = new List<T>();
        }

        public AveragerTime(Form form, int timeout) : this(timeout)
        {
            _form = form;
            _counter = 0;
        }

        public void Add(T item)
        {
            try
            {
                if (!_start)
                {
                    _start = true;
                    _stopwatch.Start();
                }
                this._list.Add(item);
                // Example: with a timeout of 1000, items added at 0, 400 and 800 ms return here.
                // The one added at 1200 ms raises Tick with all four items in ValueList.
                if (this._stopwatch.ElapsedMilliseconds < this._timeout)
                {
                    return;
                }
                if (this.Tick != null)
                {
                    this.Tick();
                }
                // Subscribers get the same list object that is cleared here, so they must copy
                // what they need inside Tick.
                this._list.Clear();
                this._stopwatch.Reset();
                this._counter = 0;
                _stopwatch.Start();
            }
            catch (Exception ex)
            {
                // Once three errors have been shown, the counter stops growing. Every later
                // failure shows the warning and closes the form, if one was given.
                if (_counter < MAX_COUNT_ERR)
                {
                    MessageBox.Show(ERROR_MESSAGE + ex.Message);
                    if (ex.InnerException != null)
                        MessageBox.Show(ex.InnerException.Message);
                    this._counter++;
                }
                else
                {
                    MessageBox.Show(INFO_ERR, "Ошибка усреднения", MessageBoxButtons.OK,
                        MessageBoxIcon.Warning);
                    this._form?.Close();
                }
            }
        }
    }
}
