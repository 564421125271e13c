/*
 * Hosts a three-column grid and edits a device's signal list: column 0 holds the base names from
 * DefaultList, column 1 the names now in the device, and column 2 the user's replacement names.
 * The caller sets SignalsList and DefaultList, which are indexed in parallel, and fills the grid.
 * The grid omits entry 0 and the "резерв" entries, so grid rows run behind list indexes. Each
 * finished edit in column 2 is checked for duplicates and painted red or white, and AcceptSignals
 * refuses to proceed while any red cell remains. On accept, the edits are merged into SignalsList,
 * padded to nine characters, copied back into column 1, and AcceptedSignals is raised. The other
 * public methods build selector items from SignalsList, with " Инв." variants as inverted entries.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using SYREDOR.Devices;

namespace SYREDOR.Forms
{
    public partial class SignaturesSignalsConfigControl : UserControl
    {
        #region [Property]
        /// <summary>
        /// Тип устройства
        /// </summary>
        public string DeviceType;

        /// <summary>
        /// Питоговый список сигналов
        /// </summary>
        public List<string> SignalsList { get; set; }

        /// <summary>
        /// Базовый список сигналов
        /// </summary>
        public List<string> DefaultList { get; set; }

        /// <summary>
        /// Количество дискретов
        /// </summary>
        public int DiskretsCount;
        #endregion

        #region [Public members]

        /// <summary>
        /// Raised last in AcceptSignals, after SignalsList has been rewritten and the grid
        /// refreshed, so handlers read the merged list.
        /// </summary>
        public event Action AcceptedSignals;

        public SignaturesSignalsConfigControl()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Count is taken from this control's SignalsList, not from list, because the right side of
        /// an object initializer resolves in the enclosing scope. The nested braces assign into the
        /// SignalsList object the new ListsOfConfigurations already holds rather than replacing it.
        /// </summary>
        public ListsOfConfigurations ListConfiguration(string deviceType,List<string> list , double deviceVersion)
        {
            ListsOfConfigurations listsOfConfigurations = new ListsOfConfigurations(deviceType)
            {
                SignalsList = { MessagesList = list, Count = SignalsList.Count },
                Version = deviceVersion
            };

            return listsOfConfigurations;
        }

        /// <summary>
        /// Trims, then right-pads with spaces to nine characters, the same limit as the edit
        /// column's input length. For example, "AB" becomes "AB" plus seven spaces. Longer text
        /// comes back trimmed but not cut. Null stays null, since the lifted comparison null &lt; 9
        /// is false.
        /// </summary>
        private static string AddSpaceInString(string str)
        {
            string s = str?.Trim();

            if (s?.Length < 9)
            {

                for (int i = 9-s.Length, index = 0; index < i; index++) s += " ";
            }
            return s;
        }
        #endregion


        /// <summary>
        /// Очищение датагрида (после считывания с устройства)
        /// </summary>
        public void ClearDgv()
        {
            // Only the user column is blanked; the base and device columns and any red cell
            // colours are left as they are.
            for (int i = 0; i < this._signaturesSignalsDGV.RowCount; i++)
            {
                this._signaturesSignalsDGV.Rows[i].Cells[2].Value = "";
            }
        }

        /// <summary>
        /// Заполнение таблицы сигналами
        /// </summary>
        /// <param name="messages">Список сигналов в устройстве</param>
        /// <param name="signals">Список сигналов на сохранение в устройстве</param>
        /// <param name="isLoaded"></param>
        public void FillSignaturesSignalsDgv(List<string> messages, List<string> signals, bool isLoaded = false, List<string> signalsInDevice = null, List<string> signalsUser = null)
        {
            // The row count comes from signals after filtering. The removals change the caller's
            // list: every exact "резерв" goes, but only the first "НЕТ", and both are compared
            // untrimmed.
            this._signaturesSignalsDGV.Rows.Clear();


            signals.RemoveAll(i => i == "резерв");
            signals.Remove("НЕТ");
            _signaturesSignalsDGV.Rows.Add(signals.Count);
            // Column 0 gets DefaultList trimmed and filtered the same way, so it must fit in the
            // rows made from signals. Column 1 gets messages, and rows are added only when
            // messages outnumber them.
            if (isLoaded)
            {
                List<string> def = new List<string>();
                def.AddRange(DefaultList);
                List<string> delNew = def.Select(t => t.Trim()).ToList();
                delNew.RemoveAll(i => i == "резерв");
                delNew.Remove("НЕТ");
                for (int i = 0; i < delNew.Count; i++)
                {
                    this._signaturesSignalsDGV.Rows[i].Cells[0].Value = delNew[i];
                }

                delNew.Clear();

                // Null entries in messages stay null through ?.Trim and are written as empty
                // cells.
                delNew.AddRange(messages.Select(t => t?.Trim()).ToList());
                delNew.RemoveAll(i => i == "резерв");
                delNew.Remove("НЕТ");
                if (this._signaturesSignalsDGV.RowCount < delNew.Count)
                    this._signaturesSignalsDGV.Rows.Add(delNew.Count - this._signaturesSignalsDGV.RowCount);
                for (int i = 0; i < delNew.Count; i++)
                {
                    this._signaturesSignalsDGV.Rows[i].Cells[1].Value = delNew[i];
                }
            }
            else
            {
                // Without a device read, the same names go into both the base and device columns,
                // and column 2 stays empty. Any exception here is dropped and the grid is left
                // partly filled.
                try
                {
                    for (int i = 0; i < 2; i++)
                    {
                        for (int x = 0; x < signals.Count; x++)
                        {
                            this._signaturesSignalsDGV.Rows[x].Cells[i].Value = signals[x];
                        }
                    }
                }
                catch(Exception e)
                {

                }
            }
        }

        /// <summary>
        /// заполняем данными ячейки датагрида при загрузке с устройства
        /// </summary>
        /// <param name="defList"></param>
        /// <param name="signalsInDevice"></param>
        /// <param name="signalsUser"></param>
        public void FillSignaturesSignalsDgvOnLoad(List<string> defList, List<string> signalsInDevice, List<string> signalsUser)
        {
            // The grid must already hold at least as many rows as each list has entries, and
            // defList must not be empty; otherwise a bare Exception is thrown before anything
            // changes.
            if (this._signaturesSignalsDGV.RowCount < defList.Count ||
                this._signaturesSignalsDGV.RowCount < signalsInDevice.Count ||
                this._signaturesSignalsDGV.RowCount < signalsUser.Count ||
                defList.Count == 0)
            {
                throw new Exception();

            }

            // An empty device list falls back to the defaults, and an empty user list becomes
            // blanks, one per device entry. After this the three lists are expected to be the same
            // length.
            if (signalsInDevice.Count == 0)
            {
                signalsInDevice = defList;
            }

            if (signalsUser.Count == 0)
            {
                signalsUser = Enumerable.Repeat("", signalsInDevice.Count).ToList();
            }

            // Drops trailing rows until the row count equals all three lengths. For example, 20
            // rows and lists of 16 remove 4 rows.
            while (this._signaturesSignalsDGV.RowCount != defList.Count ||
                this._signaturesSignalsDGV.RowCount != signalsInDevice.Count ||
                this._signaturesSignalsDGV.RowCount != signalsUser.Count)
            {
                this._signaturesSignalsDGV.Rows.RemoveAt(this._signaturesSignalsDGV.RowCount - 1);
            }


            for (int i = 0; i < defList.Count; i++)
            {
                this._signaturesSignalsDGV.Rows[i].Cells[0].Value = defList[i];
            }

            for (int i = 0; i < signalsInDevice.Count; i++)
            {
                this._signaturesSignalsDGV.Rows[i].Cells[1].Value = signalsInDevice[i];
            }

            for (int i = 0; i < signalsUser.Count; i++)
            {
                _signaturesSignalsDGV.Rows[i].Cells[2].Value = signalsUser[i];
            }
        }

        /// <summary>
        /// Сохранение сигналов для записи в устройство
        /// </summary>
        /// <param name="value"></param>
        public List<string> SaveToFile(out List<string> value, int cell)
        {
            // Builds a fresh list with one entry per row from the given column, assigns it to the
            // out parameter, and also returns that same list instance.
            value = new List<string>();
            
            for (int i = 0; i < this._signaturesSignalsDGV.RowCount; i++)
            {
                // The (string) cast lets null cells through as null but throws
                // InvalidCastException for any non-string value.
                value.Add((string)this._signaturesSignalsDGV.Rows[i].Cells[cell].Value);
            }
            return value;
        }

        public void SetToolTipForTabPages(List<TabPage> tabPages, int indexStart)
        {
            var list = new List<string>();
            // GetRange needs 16 entries from indexStart onward, or it throws ArgumentException.
            // For example, indexStart 16 takes entries 16 to 31.
            list.AddRange(SignalsList.GetRange(indexStart, 16));

            for (var i = 0; i < list.Count; i++)
            {
                string s = list[i].Trim();
                list[i] = s;
            }

            // Tab pages map one-to-one to the 16 trimmed names, so at most 16 pages can be passed.
            for (var i = 0; i < tabPages.Count; i++)
            {
                tabPages[i].ToolTipText = list[i];
            }

        }
        /// <summary>
        /// Fills either the list or the dictionary with all signals and their inverted forms,
        /// selected by isDictionary. The other collection is still cleared.
        /// </summary>
        public void AddedItemInList(List<string> list = null, Dictionary<ushort, string> dictionary = null, bool isDictionary = false)
        {
            list?.Clear();
            dictionary?.Clear();

            if (isDictionary)
            {
                // Key map for SignalsList [A,B,C]: 0→A, 1→B, 2→B Инв., 3→C, 4→C Инв. Odd key 2k-1
                // is entry k and even key 2k is its inverse, while entry 0 gets no inverse. The
                // bound 2·Count−1 is −1 for an empty list, so nothing is added.
                for (ushort i = 0; i < SignalsList.Count * 2 - 1; i++)
                {
                    try
                    {
                        if (i % 2 == 0 && i != 1 && i != 0)
                        {
                            dictionary.Add(i, SignalsList[i/2]?.Trim() + " Инв.");
                            continue;
                        }
                        dictionary.Add(i,SignalsList[(i+1)/2]?.Trim());
                    }
                    catch (Exception e)
                    {
                    }
                }

                // Drops entries whose trimmed value is exactly "резерв" or "резерв Инв.". Each key
                // is visited once, so removing it doesn't disturb later keys.
                try
                {
                    for (ushort j = 0; j < SignalsList.Count * 2 - 1; j++)
                    {
                        if (dictionary[j] == "резерв" || dictionary[j] == "резерв Инв.") dictionary.Remove(j);
                    }
                }
                catch (Exception e)
                {
                }
            }
            else
            {
                // List mode puts "НЕТ" first, then every entry followed by its inverse, with entry
                // 0 included: [НЕТ, A, A Инв., B, B Инв., C, C Инв.]. "резерв" entries are kept
                // here.
                list?.Add("НЕТ");
                for (int i = 0; i < SignalsList.Count * 2; i++)
                {
                    try
                    {
                        if (i % 2 != 0)
                        {
                            list.Add(SignalsList[(i - 1) / 2].Trim() + " Инв.");
                            continue;
                        }

                        list.Add(SignalsList[i / 2].Trim());
                    }
                    catch (Exception e)
                    {
                    }
                }
            }
        }

        /// <summary>
        /// Same key scheme as AddedItemInList, limited to a window. It begins at startSignal's
        /// position and stops before the first entry whose trimmed name starts with endSignal. An
        /// empty endSignal matches at once and yields nothing.
        /// </summary>
        public void AddedItemInListInvSignals(string endSignal, string startSignal = "", List<string> list = null, Dictionary<ushort, string> dictionary = null, bool isDictionary = false)
        {
            list?.Clear();
            dictionary?.Clear();

            if (isDictionary)
            {
                for (ushort i = 0; i < SignalsList.Count * 2 - 1; i++)
                {
                    int indexStart = DefaultList.IndexOf(startSignal);
                    // The window is measured on DefaultList names while the values come from
                    // SignalsList. If endSignal is at index 5, the loop breaks at key 9, so keys
                    // up to 8 (entry 4 inverted) are kept.
                    if (DefaultList[(i + 1) / 2].Trim().StartsWith(endSignal)) break;
                    // With startSignal at DefaultList index 3, keys below 5 are skipped and the
                    // first key is 5 = SignalsList[3]. A startSignal that isn't found gives −1, so
                    // nothing is skipped.
                    if (i < indexStart * 2 - 1 && startSignal != "") continue;
                    try
                    {
                        if (i % 2 == 0 && i != 1 && i != 0)
                        {
                            dictionary.Add(i, SignalsList[i / 2]?.Trim() + " Инв.");
                            continue;
                        }
                        dictionary.Add(i, SignalsList[(i + 1) / 2]?.Trim());
                    }
                    catch (Exception e)
                    {
                    }
                }

                try
                {
                    // The count is captured before removals, and keys 0 to count−1 are looked up;
                    // when the window starts past key 0, the first lookup hits a missing key and
                    // the catch ends this pass.
                    var count = dictionary.Count;
                    for (ushort j = 0; j < count; j++)
                    {
                        if (dictionary[j] == "резерв" || dictionary[j] == "резерв Инв.")
                        {
                            dictionary.Remove(j);
                        }
                    }
                }
                catch (Exception e)
                {
                }
            }
            else
            {
                // List mode measures on SignalsList, both for the end and the start. Entry 0 at i
                // = 0 is always kept. With the start at index 3, the result is [НЕТ, s0, s3, s3
                // Инв., …] up to the entry before the one matching endSignal.
                list?.Add("НЕТ");
                for (int i = 0; i < SignalsList.Count * 2; i++)
                {
                    if (SignalsList[i / 2].Trim().StartsWith(endSignal)) break;
                    int indexStart = SignalsList.IndexOf(startSignal);
                    if (i < indexStart * 2 && startSignal != "" && i!=0)
                        continue;
                    try
                    {
                        if (i % 2 != 0)
                        {
                            list?.Add(SignalsList[(i - 1) / 2].Trim() + " Инв.");
                            continue;
                        }
                        list?.Add(SignalsList[i / 2].Trim());
                    }
                    catch (Exception e)
                    {
                    }
                }
            }
        }

        /// <summary>
        /// Lists signals with a span of entries left out, from startIndex's DefaultList position
        /// through endIndex's, stopping at an entry starting with endSignal when that is non-empty.
        /// "НЕТ" as startIndex adds a leading "НЕТ" item.
        /// </summary>
        public void AddedItemInListVLS(string startIndex, string endIndex, string endSignal = "", List<string> list = null, Dictionary<ushort, string> dictionary = null, bool isDictionary = false)
        {
            list?.Clear();
            dictionary?.Clear();

            if (isDictionary)
            {
                ushort i = 0;

                if (startIndex == "НЕТ")
                {
                    dictionary?.Add(0, startIndex);
                    i++;
                }

                List<string> del = new List<string>();
                del.AddRange(SignalsList);
                del = del.Select(t => t?.Trim()).ToList();
                // The dictionary source is a trimmed copy with the ВЛС1…ВЛС16 span cut out, its
                // positions taken from DefaultList. The keys below count along this shortened
                // copy, not along SignalsList.
                del.RemoveRange(DefaultList.IndexOf("ВЛС1"), DefaultList.IndexOf("ВЛС16") - DefaultList.IndexOf("ВЛС1") + 1);
                int startIndexInt = DefaultList.IndexOf(startIndex) - 1;
                int endIndexInt = DefaultList.IndexOf(endIndex);
                while (i < del.Count-1)
                {
                    if (del[i].Trim().StartsWith(endSignal) && endSignal != "") break;
                    // Skipped keys are left absent but i still advances. For example, startIndex
                    // at 10 and endIndex at 20 give startIndexInt 9, so keys 9 to 19 are missing.
                    if (startIndex != "ВЛС1" && (i > startIndexInt - 1 && i < endIndexInt))
                    {
                    }
                    else if (startIndex == "НЕТ")
                    {
                        // With a leading "НЕТ" at key 0, key i holds del[i−1], so key 1 is del[0].
                        // Otherwise key i holds del[i+1], so del[0] never appears.
                        dictionary?.Add(i, del[i-1]);
                    }
                    else
                    {
                        dictionary?.Add(i, del[i+1]);
                    }
                    i++;
                }

                try
                {
                    for (ushort j = 0; j < del.Count - 1; j++)
                    {
                        if (dictionary[j] == "резерв") dictionary.Remove(j);
                    }
                }
                catch (Exception e)
                {
                }
            }
            else
            {
                // List mode uses list without a null check, so a list must be passed. Items come
                // from the full SignalsList, and rows between startIndex's and endIndex's
                // DefaultList positions, both ends included, are skipped. For example, 5 and 20
                // drop rows 5 to 20.
                if(startIndex=="НЕТ") list.Insert(0, startIndex);
                for (int i = 0; i < SignalsList.Count; i++)
                {
                    if (DefaultList[i].Trim().StartsWith(endSignal) && endSignal != "") break;
                    int startIndexInt = DefaultList.IndexOf(startIndex);
                    int endIndexInt = DefaultList.IndexOf(endIndex);
                    if (i > startIndexInt - 1 && i < endIndexInt+1) continue;
                    try
                    {
                        list.Add(SignalsList[i].Trim());
                    }
                    catch (Exception e)
                    {
                    }
                }
            }
        }

        /// <summary>
        /// Maps each index to its trimmed name until a name starts with endValue; an empty endValue
        /// stops at once. It then drops the "резерв" entries.
        /// </summary>
        public void AddedItemInListDZ(string endValue, Dictionary<ushort, string> dictionary)
        {
            dictionary?.Clear();

            for (ushort i = 0; i < SignalsList.Count; i++)
            {
                if (SignalsList[i].Trim().StartsWith(endValue)) break;
                dictionary?.Add(i, SignalsList[i].Trim());
            }

            try
            {
                for (ushort j = 0; j < dictionary.Count; j++)
                {
                    if (dictionary[j] == "резерв" || dictionary[j] == "резерв Инв.") dictionary.Remove(j);
                }
            }
            catch (Exception e)
            {
            }
        }

        /// <summary>
        /// Расчет необходимых сигналов для заполнения true
        /// </summary>
        /// <returns></returns>
        public void PreparationListSignatures()
        {
            // del walks grid rows while i walks DefaultList, because entry 0 and "резерв" entries
            // have no grid row. For DefaultList [X, A, резерв, B], i=1 reads row 0, i=2 only pads,
            // and i=3 reads row 1. SignalsList must be at least as long as DefaultList.
            int del = 0;
            for (int i = 0; i < this.DefaultList.Count; i++)
            {
                try
                {
                    var c = this._signaturesSignalsDGV.Rows[del].Cells[2].Value?.ToString().Trim();
                    c = c ?? "";
                    if (i == 0 || DefaultList[i].Trim() == "резерв")
                    {
                        SignalsList[i] = AddSpaceInString(SignalsList[i]);
                        continue;
                    }
                    // A non-blank user cell wins; otherwise the device column is kept. Either
                    // result is padded to nine characters.
                    SignalsList[i] = c != "" ? AddSpaceInString(_signaturesSignalsDGV.Rows[del].Cells[2].Value?.ToString()) : 
                        AddSpaceInString(_signaturesSignalsDGV.Rows[del].Cells[1].Value?.ToString());

                    del++;
                }
                catch (Exception e)
                {
                    //справочники маленькие не нужно не страшно
                }
            }
        }
        /// <summary>
        /// Кнопка применить
        /// </summary>
        public void AcceptSignals()
        {
            // Only red cells block this, so edits still open must be committed and checked first,
            // or they pass unchecked.
            if (!CheckDublicatValue(null,true))
            {
                System.Windows.Forms.MessageBox.Show("Дублирование значений. Сигналы не могут быть применены!", @"Внимание!", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                return;
            }
            //заполняем список
            PreparationListSignatures();
            // This runs after PreparationListSignatures has read column 2, so clearing that column
            // afterwards loses nothing. Column 1 then shows the merged names, row by row in the
            // same order as PreparationListSignatures.
            int x = 0;
            for (var i = 1; i < DefaultList.Count; i++)
            {
                if (DefaultList[i].Contains("резерв")) continue;
                this._signaturesSignalsDGV.Rows[x].Cells[1].Value = SignalsList[i].Trim();
                this._signaturesSignalsDGV.Rows[x].Cells[2].Value = ""; 
                x++;
            }
            AcceptedSignals?.Invoke();
        }


        // установка
        private void _acceptButton_Click(object sender, EventArgs e)
        {
            AcceptSignals();
        }

        /// <summary>
        /// Having a handler, even an empty one, stops DataGridView from showing its default error
        /// dialog.
        /// </summary>
        private void _signaturesSignalsDGV_DataError(object sender, DataGridViewDataErrorEventArgs e)
        {
        }

        private void _resetDefaultSignalsButton_Click(object sender, EventArgs e)
        {
            // The red marks are cleared first, because AcceptSignals refuses while any cell is
            // red. Then column 2 is filled with the base names; no duplicate check runs for these
            // values.
            DialogResult result = MessageBox.Show(@"Восстановить базовые сигналы?", @"Внимание",MessageBoxButtons.OKCancel, MessageBoxIcon.Question);
            if (result == DialogResult.OK)
            {
                try
                {
                    for (int i = 0; i < _signaturesSignalsDGV.Rows.Count; i++)
                    {
                        _signaturesSignalsDGV.Rows[i].Cells[2].Style.BackColor = System.Drawing.Color.White;
                    }
                    for (int i = 0; i < _signaturesSignalsDGV.Rows.Count; i++)
                    {
                        this._signaturesSignalsDGV.Rows[i].Cells[2].Value = this._signaturesSignalsDGV.Rows[i].Cells[0].Value;
                    }
                }
                catch (Exception e1)
                {
                }
            }
        }


        /// <summary>
        /// Copies the text being typed into the cell value so it is included when read. This does
        /// not go through CellEndEdit, so no duplicate colouring happens here.
        /// </summary>
        public void DeselectValue()
        {
            for (int i = 0; i < _signaturesSignalsDGV.RowCount; i++)
            {
                //если выделена ячейка. Высчитываем ее значение
                if (_signaturesSignalsDGV.Rows[i].Cells[2].IsInEditMode)
                {
                    _signaturesSignalsDGV.Rows[i].Cells[2].Value = _signaturesSignalsDGV.Rows[i].Cells[2].EditedFormattedValue;
                    _signaturesSignalsDGV.Rows[i].Cells[2].Selected = false;
                }
            }
        }


        /// <summary>
        /// Returns false when a duplicate exists. With isAccept, only existing red marks are
        /// counted. Otherwise cell must be given, and every row's column 1 must be non-null, since
        /// its ToString is called.
        /// </summary>
        public bool CheckDublicatValue(DataGridViewCell cell = null, bool isAccept = false)
        {
            bool result = true;                         //результат сравнения (true - все хорошо , false - есть совпадение)

            if (!isAccept)
            {
                var text = cell.Value?.ToString().Trim();   //сигнал с ячейки

                // Typing a row's own current device name is always allowed.
                if (_signaturesSignalsDGV.Rows[cell.RowIndex].Cells[1].Value.ToString().Trim().Equals(text))
                    return true;

                // A name already used by any other row in the device is refused. For example, with
                // device names [A,B,C], typing "B" in row 0 returns false.
                for (int i = 0; i < _signaturesSignalsDGV.Rows.Count; i++)
                {
                    //если совпало с текущим считанным списком
                    if (_signaturesSignalsDGV.Rows[i].Cells[1].Value.ToString().Trim().Equals(text))
                        return false;
                }

                //берем сигнал с ячейки и сравниваем со всеми ячейками
                for (int i = 0; i < _signaturesSignalsDGV.Rows.Count; i++)
                {
                    //если сигнал не пустой
                    var value = _signaturesSignalsDGV.Rows[i].Cells[2].Value?.ToString().Trim();
                    // Empty user cells are never treated as duplicates.
                    if (!String.IsNullOrEmpty(value))
                    {
                        //если ячейки не равны (сравниваем с другими)
                        if (cell != _signaturesSignalsDGV.Rows[i].Cells[2])
                        {
                            // A matching name in another row paints that row red as well. Rows
                            // painted red earlier but no longer in conflict, as judged by
                            // HasDuplicate, are turned back to white.
                            if (value.Equals(text))
                            {
                                //мы нашли дубликат
                                _signaturesSignalsDGV.Rows[i].Cells[2].Style.BackColor = System.Drawing.Color.Red;
                                result = false;
                            }
                            else if (_signaturesSignalsDGV.Rows[i].Cells[2].Style.BackColor == System.Drawing.Color.Red && !HasDuplicate(i))
                            {
                                _signaturesSignalsDGV.Rows[i].Cells[2].Style.BackColor = System.Drawing.Color.White;
                            }
                        }
                    }
                }
            }
            else
            {
                //проверяем, нет ли дубликатов
                for (int i = 0; i < _signaturesSignalsDGV.Rows.Count; i++)
                {
                    // Relies on the red marks left by CellEndEdit and the checks above rather than
                    // comparing values again.
                    if (_signaturesSignalsDGV.Rows[i].Cells[2].Style.BackColor == System.Drawing.Color.Red)
                        return false;
                }
            }
            return result;
        }

        /// <summary>
        /// Uses the same rules as the edit check for a single row: empty text or its own device
        /// name is never a conflict, while any device name or another row's user name is.
        /// </summary>
        private bool HasDuplicate(int row)
        {
            var text = _signaturesSignalsDGV.Rows[row].Cells[2].Value?.ToString().Trim();
            if (String.IsNullOrEmpty(text)) return false;
            if (_signaturesSignalsDGV.Rows[row].Cells[1].Value.ToString().Trim().Equals(text)) return false;
            for (int i = 0; i < _signaturesSignalsDGV.Rows.Count; i++)
            {
                if (_signaturesSignalsDGV.Rows[i].Cells[1].Value.ToString().Trim().Equals(text)) return true;
                if (i != row && text.Equals(_signaturesSignalsDGV.Rows[i].Cells[2].Value?.ToString().Trim())) return true;
            }
            return false;
        }

        /// <summary>
        /// Only column 2 is editable, so this runs for user cells. The colour it sets is the mark
        /// AcceptSignals later tests.
        /// </summary>
        private void _signaturesSignalsDGV_CellEndEdit(object sender, DataGridViewCellEventArgs e)
        {
            DataGridViewCell cell = this._signaturesSignalsDGV.Rows[e.RowIndex].Cells[e.ColumnIndex];

            if (CheckDublicatValue(cell))
                cell.Style.BackColor = System.Drawing.Color.White;
            else
                cell.Style.BackColor = System.Drawing.Color.Red;
        }
    }
}
