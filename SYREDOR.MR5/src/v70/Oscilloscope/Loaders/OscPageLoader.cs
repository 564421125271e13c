/*
 * Reads one oscillogram's words from the device page by page and joins them into a single array.
 * StartRead works out the first page and word offset from the record's Point, and the number of
 * pages that Len·SizeReference words span, then writes the first page number. Each successful
 * page-number write triggers a page read; each successful read stores the page and writes the next
 * number, wrapping past FullOscSizeInPages back to page 0. OscReadComplite then joins the pages
 * and rotates the words by an amount derived from Begin and After. StopRead ends the chain at the
 * next completed page read.
 */
using System;
using System.Collections.Generic;
using SYREDOR.Devices.MemoryEntityClasses;
using SYREDOR.Devices.Structures;
using SYREDOR.MR5.v70.Oscilloscope.Structures;

namespace SYREDOR.MR5.v70.Oscilloscope.Loaders
{
    public class OscPageLoader
    {
        private readonly MemoryEntity<SetOscStartPageStruct> _setStartPage;
        private readonly MemoryEntity<OscPage> _oscPage;
        /// <summary>
        /// Next page to read, counted without wrapping so that it can be compared with _endPage.
        /// </summary>
        private int _startPage;
        private int _endPage;
        private List<ushort[]> _pagesWords;
        private OscJournalStructV70 _journalStruct;
        private bool _needStop;
        /// <summary>
        /// Offset of the first wanted word inside the first page.
        /// </summary>
        private int _startWordIndex;
        private int _pageCount;
        private int _resultLenInWords;
        private readonly MemoryEntityOperationComplite _opCompleteDelegate1;
        private readonly MemoryEntityOperationComplite _opCompleteDelegate2;
        public event Action PageRead;
        public event Action OscReadSuccessful;
        public event Action OscReadStopped;

        public ushort[] ResultArray { get; private set; }


        public OscPageLoader(MPZ03 device)
        {
            _setStartPage = device.SetStartPage70;
            _oscPage = device.OscPage70;
            _opCompleteDelegate1 = HandlerHelper.CreateReadArrayHandler(LoadPage);
            _setStartPage.AllWriteOk += _opCompleteDelegate1;
            _opCompleteDelegate2 = HandlerHelper.CreateReadArrayHandler(PageReadOk);
            _oscPage.AllReadOk += _opCompleteDelegate2;
        }

        public void StartRead(OscJournalStructV70 journalStruct)
        {
            _needStop = false;
            _journalStruct = journalStruct;
            _startPage = journalStruct.OscStartIndex;
            // Example: Point 2100 with 1024-word pages gives start page 2 and word offset 52; Len
            // 1000 and SizeReference 16 give 16000 words, which with the offset need
            // ceil(16052/1024) = 16 pages, so _endPage is 18.
            _startWordIndex = _journalStruct.Point % _journalStruct.PageSize;
            _resultLenInWords = _journalStruct.Len * _journalStruct.SizeReference;
            double len = _resultLenInWords + _startWordIndex;
            _pageCount = (int)Math.Ceiling(len / _journalStruct.PageSize);
            _endPage = _startPage + _pageCount;

            // A fresh list is made on each call; PageReadOk ignores reads while the list is still
            // null, before the first StartRead.
            _pagesWords = new List<ushort[]>();
            WritePageNumber((ushort) _startPage);
        }

        public void StopRead()
        {
            _needStop = true;
        }

        private void OnRaiseOscReadStopped()
        {
            if (OscReadStopped != null)
            {
                OscReadStopped();
            }
        }

        private void OnRaiseOscReadSuccessful()
        {
            if (OscReadSuccessful != null)
            {
                OscReadSuccessful();
            }
        }

        private void OnRaisePageRead()
        {
            if (PageRead != null)
            {
                PageRead();
            }
        }

        private void PageReadOk()
        {
            if (_pagesWords == null)  return;
            // A stop request takes effect at the next completed read: that page is dropped, no
            // further number is written and PageRead is not raised.
            if (_needStop)
            {
                OnRaiseOscReadStopped();
            }
            else
            {
                _pagesWords.Add(_oscPage.Value.Words);
                _startPage++;
                if (_startPage < _endPage)
                {
                    // Pages past the end of the device buffer continue from page 0;
                    // FullOscSizeInPages times PageSize equals LoadedFullOscSizeInWords, so this
                    // page wrap agrees with the word wrap used in the alignment.
                    if (_startPage < _journalStruct.FullOscSizeInPages)
                    {
                        WritePageNumber((ushort)_startPage);
                    }
                    else
                    {
                        WritePageNumber((ushort)(_startPage - _journalStruct.FullOscSizeInPages));
                    }
                }
                else
                {
                    // ResultArray is set before OscReadSuccessful is raised, and PageRead is still
                    // raised for the last page.
                    OscReadComplite();
                    OnRaiseOscReadSuccessful();
                }
                OnRaisePageRead();
            }
        }

        private void OscReadComplite()
        {
            var rawResultArray = new ushort[_resultLenInWords];
            var firstArray = _pagesWords[0];

            int index = 0;
            // The first page contributes the words from the Point offset onward, no more than the
            // recording holds.
            int firstLength = Math.Min(firstArray.Length - _startWordIndex, _resultLenInWords);
            Array.ConstrainedCopy(firstArray, _startWordIndex, rawResultArray, index, firstLength);
            index += firstLength;

            // Middle pages are copied whole; with one or two pages the loop does nothing.
            for (int i = 1; i < _pagesWords.Count - 1; i++)
            {
                var page = _pagesWords[i];
                Array.ConstrainedCopy(page, 0, rawResultArray, index, page.Length);
                index += page.Length;
            }

            var lastArray = _pagesWords[_pagesWords.Count - 1];
            // The last page contributes only as many words as are still missing (none when the
            // recording fits in its first page).
            Array.ConstrainedCopy(lastArray, 0, rawResultArray, index, _resultLenInWords - index);

            //задняя часть удаляемого участка в словах
            int end_len = (_journalStruct.Len - _journalStruct.After) * _journalStruct.SizeReference;
            //первое слово, пригодное для использования в массиве "выровненных данных"
            int first_index;
            // first_index is Begin's distance from Point in the circular buffer, adding
            // LoadedFullOscSizeInWords when Begin lies before Point, and end_len is the word count
            // of Len − After samples.
            if (_journalStruct.Begin < this._journalStruct.Point)
                first_index = _journalStruct.Begin + _journalStruct.LoadedFullOscSizeInWords - _journalStruct.Point;
            else
                first_index = _journalStruct.Begin - _journalStruct.Point;
            //кол-во ненужных слов в массиве сырых данных
            int trash_size = first_index - end_len;
            // Example: Point 2100, Begin 10100, Len 1000, After 200 and SizeReference 16 give
            // end_len 12800, first_index 8000 and trash_size −4800, which is corrected to 11200.
            if (trash_size < 0) //если слов мало, то отнимаем их из конца осциллограммы "сначала"
                trash_size += _journalStruct.Len * _journalStruct.SizeReference;

            // Rotates the words left by trash_size: the words from trash_size onward go first and
            // the first trash_size words go to the end, so in the example aligned word 0 is raw
            // word 11200; both copies fit only while trash_size lies between 0 and the result
            // length.
            var alignedData = new ushort[_resultLenInWords];
            Array.ConstrainedCopy(rawResultArray, trash_size, alignedData, 0, rawResultArray.Length - trash_size);
            Array.ConstrainedCopy(rawResultArray, 0, alignedData, alignedData.Length - trash_size, trash_size);
            ResultArray = alignedData;
        }

        /// <summary>
        /// Writing the page number is the first half of each step, and its AllWriteOk triggers
        /// LoadPage.
        /// </summary>
        private void WritePageNumber(ushort pageNumber)
        {
            _setStartPage.Value.PageIndex = pageNumber;
            _setStartPage.SaveStruct6();
        }

        private void LoadPage()
        {
            _oscPage.LoadStruct();
        }

        public int PagesCount { get { return _pageCount; } }

        /// <summary>
        /// Drops queued queries and both subscriptions, so a later StartRead on this instance gets
        /// no page events.
        /// </summary>
        public void Close()
        {
            _oscPage.RemoveStructQueries();
            _setStartPage.RemoveStructQueries();
            _setStartPage.AllWriteOk -= _opCompleteDelegate1;
            _oscPage.AllReadOk -= _opCompleteDelegate2;
        }
    }
}
