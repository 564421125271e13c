using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.IO;
using SYREDOR.NShape;
using ButtonBase = SYREDOR.NShape.ButtonBase;

namespace SYREDOR.Framework.BinFileGraphics
{
    public class DiagramInformation
    {
        /// <summary>
        /// Существует ли в директории файл с цветами (например: 1 - черный)
        /// </summary>
        public bool FileColorsExist => File.Exists(Application.StartupPath + "\\Colors.txt");

        /// <summary>
        /// Нужна ли блоку память для айдишников
        /// </summary>
        public bool NeedBlockIDT => this.TextCount > 0;

        /// <summary>
        /// Количество символов в TextBase.
        /// </summary>
        public ushort TextBaseSymbolCount => (ushort)this.TextBase.Sum(text => text.Text.Length);

        /// <summary>
        /// Количество TextBase
        /// </summary>
        public ushort TextCount => (ushort)this.TextBase.Count;

        /// <summary>
        /// Количество TextCompositeBase с учетом текста и единиц измерения 
        /// </summary>
        public ushort TextCompositeCount => (ushort)(this.TextCompositeBase.Count * 2);

        /// <summary>
        /// Количество TextCompositeBase с 1010/1011 id шаблонами
        /// </summary>
        public ushort TextCompositeWithListCount => (ushort)this.TextCompositeBaseWithList.Count;

        /// <summary>
        /// Количество TextBase, TextCompositeBase с единицами измерения
        /// </summary>
        public ushort AllTextElementCount => (ushort)(this.TextCompositeCount * 2 + this.TextCount);

        /// <summary>
        /// Количество ushort-ов (8 символов) в меню результата для текстовых элементов
        /// </summary>
        public ushort TextUshortCountResultMenuFile { get; private set; }

        /// <summary>
        /// Кол-во листов в диаграмме (листом считается: диагностика элементов "листом крутиться". Также функционал графики может крутиться как объекты.).
        /// </summary>
        public ushort ListCount => (ushort)(this.TextCompositeWithListCount + this.DynamicPictureBase.Count() + this.ListBase.Count());

        /// <summary>
        /// Количесво ushort-ов (8 символов) в меню результата для списков. 
        /// </summary>
        public ushort ListUshortCountResultMenuFile => (ushort)(this.FirstListUshortCountResultMenuFile +  this.SecondListUshortCountResultMenuFile + this.ThirdUshortCountResultMenuFile);

        /// <summary>
        /// Кол-во ushort-ов (8 символов) для первого листа (TextCompositeBaseWithList).
        /// </summary>
        public ushort FirstListUshortCountResultMenuFile => (ushort)(this.FirstListExist ? 2 : 0);

        /// <summary>
        /// Количество ushort-ов (8 символов) для второго листа (ListBase).
        /// </summary>
        public ushort SecondListUshortCountResultMenuFile => (ushort)(this.ListBase.Sum(l => l.ResultString.Length) / 2);

        /// <summary>
        /// Количество ushort-ов (8 символов) для третьего листа (DynamicPictureBase).
        /// </summary>
        public ushort ThirdUshortCountResultMenuFile => 2;

        /// <summary>
        /// Количество символов у TextCompositeBase с учетом текста (без единиц измерения)
        /// Напр: Itcp1_max, Itcp1_min
        /// То есть нужно учитывать число, оно у TextCompositeBase.
        /// </summary>
        public ushort NumberCount => (ushort)this.TextCompositeBase.Count;

        /// <summary>
        /// Результирующее меню для меню дисплея (все что в Composite, TextBase, Numeric)
        /// Идентификатор - Ключ, значение - Текст.
        /// </summary>
        public Dictionary<ushort, string> ResultMenuDisplayOld { get; private set; }

        /// <summary>
        /// Результирующее меню для меню дисплея (все что в Composite, TextBase, Numeric)
        /// Идентификатор - Ключ, значение - Текст.
        /// </summary>
        public (Dictionary<ushort, string>, List<int>) ResultMenuDisplay { get; private set; }

        /// <summary>
        /// Результирующее меню для прошивки. Не включает в себя заголовки листов и пробельные символы.
        /// </summary>
        public Dictionary<ushort, string> ResultMenuFile { get; private set; }

        /// <summary>
        ///  Ushort для результирующего меню (число ushort-ов * 8 :).
        /// </summary>
        public ushort ResultMenuUshortCount { get; private set; }

        // Список переменных для блока AIDT

        /// <summary>
        /// Строки из TextComposite и TextBase без единиц измерения
        /// </summary>
        public (Dictionary<ushort, string>, List<int>) ResultMenuFileAndDisplayIDT { get; private set; }

        public Dictionary<ushort, string> ResultMenuFileIDT { get; private set; }

        // Списки позиций для цветового бита.

        public List<ushort> PositionsListTextCompositeBaseInResultMenuDisplay { get; private set; }

        public List<ushort> PositionsListBaseInResultMenuDisplay { get; private set; }

        public List<ushort> PositionsListDynamicPictureBaseInResultMenuDisplay { get; private set; }

        public List<PictureBase> ForBlockIDE { get; private set; }

        // Список переменных для битой.

        public List<ButtonBase> ButtonBase => this._shapeCollection.OfType<ButtonBase>().OrderBy(btn => btn.Value).ToList();

        /// <summary>
        /// Button lists are rebuilt and sorted on every read; StrNumber 0 with Value 0 is in
        /// neither this list nor ButtonBaseStr.
        /// </summary>
        public List<ButtonBase> ButtonBaseWithoutZeroCommand => this.ButtonBase.Where(btn => btn.StrNumber == 0 && btn.Value != 0).OrderBy(btn => btn.Value).ToList();

        public List<ButtonBase> ButtonBaseStr => this.ButtonBase.OrderBy(b => b.Value).Where(btn => btn.StrNumber != 0).ToList();

        public List<byte> ButtonBaseStrNumbers => this.ButtonBaseStr.Select(s => s.StrNumber).ToList();

        public List<DynamicPictureBase> DynamicPictureBase => this._shapeCollection.OfType<DynamicPictureBase>().ToList();

        /// <summary>
        /// Лист единицы измерения.
        /// </summary>
        public List<string> UnitsMeasurement { get; private set; }

        /// <summary>
        /// Словарь: позиция вхождения названий для TextCompositeBase, ключ: позиция вхождения, значение: текст.
        /// </summary>
        public Dictionary<ushort, string> Numbers { get; private set; }

        /// <summary>
        /// Plain texts only: composites and lists derive from TextBase and are excluded here.
        /// </summary>
        public List<TextBase> TextBase 
        { 
            get 
            {
                var textBase = new List<TextBase>();
                foreach (var text in this._shapeCollection.OfType<TextBase>())
                {
                    switch (text)
                    {
                        case TextCompositeBase _: continue;
                        case ListBase _: continue;
                        default: textBase.Add(text); break;
                    }
                }
                return textBase;
            } 
        }

        public List<TextCompositeBase> TextCompositeBase => this._shapeCollection.OfType<TextCompositeBase>().ToList();

        public List<TextCompositeBase> TextCompositeBaseWithList => this._shapeCollection.OfType<TextCompositeBase>().Where(s => s.IdNumberTemplate == 1010 || s.IdNumberTemplate == 1011).ToList();

        public List<ListBase> ListBase => this._shapeCollection.OfType<ListBase>().ToList();

        public List<byte> ListBaseMaxLength { get; private set; }

        public List<int> ListBaseOffset { get; private set; }

        /// <summary>
        /// True under the same rule as TextCompositeBaseWithList, templates 1010 or 1011.
        /// </summary>
        public bool FirstListExist => this._shapeCollection.OfType<TextCompositeBase>().Any(s => s.IdNumberTemplate == 1010 || s.IdNumberTemplate == 1011);

        public bool ThirdListExist => this.DynamicPictureBase.Any();

        /// <summary>
        /// Массив кортежей. Кортеж:
        /// ushort цветового бита
        /// string название TextCompositeBase (т.е. достижение и уставка, но без приставки в виде номера)
        /// ushort позиция символа '=' для TextCompositeBase в TextCompositeWithoutListAndNumber массиве.
        /// string единица измерения
        /// </summary>
        public (ushort, string, ushort, string)[] TextCompositeWithoutListAndNumber { get; private set; }

        /// <summary>
        /// Массив кортежей граф. динамических объектов:
        /// Идентификатор - адрес, где хранится состояние, графич. элемента - цвет бита
        /// величина, без сдвигов
        /// </summary>
        public (ushort, ushort, ushort)[] InfoDynamic { get; private set; }

        /// <summary>
        /// Массив кортежей всех элементов битой области о листах:
        /// цветовой бит - полная маска - внутренняя маска - позиция в результирующем меню - смещение.
        /// </summary>
        public (ushort, ushort, ushort, ushort, ushort, ushort, ushort)[] DataList { get; private set; }

        /// <summary>
        /// Части команд шлейфа:
        /// Корень команды (заголовок) - цвет бита корня команды - кол-во команд - номер команд - кол-во битов - цвет битов команд на схеме - битые области команд.
        /// ushort цвет бита в таблице результирующего меню
        /// ushort кол-во команд соотв. корню.
        /// List<List<string>> номера команд.
        /// List<List<string>> значения команд
        /// ushort адрес для битой области настроек
        /// byte значение кнопки в результирующей таблице.
        /// </summary>
        public (List<string>, List<ushort>, List<List<string>>, List<List<string>>, List<ushort>, List<byte>) InfoCommand { get; private set; }

        // Список переменных для блока IDT.

        /// <summary>
        /// позиция вхождения [[ushort]] текстовых элементов в результирующем формата string
        /// </summary>
        public List<ushort> PositionsTextBase { get; private set; }

        /// <summary>
        /// позиция вхождения [[ushort]] composite элементов в результирующем формата string
        /// </summary>
        public List<ushort> PositionsTextCompositeBase { get; private set; }

        // Список переменных для бинда.

        /// <summary>
        /// Элементы ShapeCollection, для которых идет пересчет.
        /// </summary>
        public List<DynamicPolylineBase> BindingDynamicPolylineBase { get; private set; }

        public List<TextBase> BindingTextBase => this.TextBase.Where(t => t.BindingNumber != 0).ToList();

        public List<TextCompositeBase> BindingTextCompositeBase => this.TextCompositeBase.Where(t => t.BindingNumber != 0).ToList();

        public List<ListBase> BindingListBase => this.ListBase.Where(t => t.BindingNumber != 0).ToList();

        public List<DynamicPictureBase> BindingDynamicPictureBase => this.DynamicPictureBase.Where(t => t.BindingNumber != 0).ToList();

        private IShapeCollection _shapeCollection;

        /// <summary>
        /// Основной метод, формирует данные, нужные для создания всего графического функционала.
        /// </summary>
        /// <param name="shapeCollection"></param>
        public void GetInfo(IShapeCollection shapeCollection)
        {
            // Keeps the collection for the computed properties below; they query it again on every
            // access, so each reads the current shapes.
            this._shapeCollection = shapeCollection;

            this.TextUshortCountResultMenuFile = 0;

            //Цветовой бит
            ushort numberComposite = 8;

            // Byte offset in the firmware menu; every entry is padded to an even length so point /
            // 2 is always a whole ushort index.
            ushort point = 0x0;

            //Результирующее меню
            this.ResultMenuDisplayOld = new Dictionary<ushort, string>();
            this.ResultMenuDisplay = (new Dictionary<ushort, string>(), new List<int>());
            this.ResultMenuFile = new Dictionary<ushort, string>();

            // Plain texts are numbered from 0x8000, a separate range from the composite counter,
            // so the two key sets do not collide.
            ushort textBase = 0x8000;

            // Блок IDT
            this.ResultMenuFileAndDisplayIDT = (new Dictionary<ushort, string>(), new List<int>());
            this.UnitsMeasurement = new List<string>();
            this.Numbers = new Dictionary<ushort, string>();
            this.PositionsListTextCompositeBaseInResultMenuDisplay = new List<ushort>();
            this.PositionsListBaseInResultMenuDisplay = new List<ushort>();
            this.PositionsListDynamicPictureBaseInResultMenuDisplay = new List<ushort>();
            
            //Массив элементов текст композита без единиц измерения
            this.TextCompositeWithoutListAndNumber = new (ushort, string, ushort, string)[shapeCollection.OfType<TextCompositeBase>().Count()];

            this.PositionsTextBase = new List<ushort>();
            this.PositionsTextCompositeBase = new List<ushort>();
            this.ListBaseMaxLength = new List<byte>();
            this.ListBaseOffset = new List<int>();

            #region ResultMenuFile&Display

            // Plain texts go only to the IDT table and not to ResultMenuDisplay, so they do not
            // count toward the 200-character limit.
            foreach (var textBase2 in this.TextBase)
            {
                this.PositionsTextBase.Add(textBase);

                this.ResultMenuFileAndDisplayIDT.Item1.Add(textBase, textBase2.Text);
                // Item2 runs parallel to Item1 in insertion order; GetMenuResultPositionColor
                // relies on the same index in both.
                this.ResultMenuFileAndDisplayIDT.Item2.Add(textBase2.Number);
                textBase += (ushort)textBase2.Text.Length;
            }

            int t1 = 0;

            foreach (var composite in this.TextCompositeBase)
            {
                this.PositionsTextCompositeBase.Add(numberComposite);
                string outputDisplay = "";
                string inputDisplay = "";
                string UOM = "";
                string endl = "";
                for (int i = 0; i < composite.Text.Length; i++)
                {
                    if (composite.Text[i] == '=')
                    {
                        outputDisplay += "=";

                        string _outputFile = outputDisplay;
                        // Pads an odd-length title with a space so the firmware entry fills whole
                        // ushorts. Example: "Itcp=" (5) becomes "Itcp= " (6), adding 3 ushorts.
                        _outputFile = _outputFile.Length % 2 == 0 ? _outputFile : _outputFile + " ";

                        //меню для дисплея
                        this.ResultMenuDisplayOld.Add(numberComposite, outputDisplay);
                        this.ResultMenuDisplay.Item1.Add(numberComposite, outputDisplay);
                        // Item2 holds the shape's Number for the title entry and 0 for the
                        // placeholder, number and unit cells, so a lookup by number finds the
                        // title.
                        this.ResultMenuDisplay.Item2.Add(composite.Number);

                        //меню для прошивки.
                        this.ResultMenuFile.Add(point, _outputFile);
                        this.TextUshortCountResultMenuFile += (ushort)(_outputFile.Length / 2);

                        //TextComposite без Num, UOM
                        this.TextCompositeWithoutListAndNumber[t1].Item1 = (ushort)(point / 2);
                        // Tuple slot t1 follows composite order, and is filled only for composites
                        // whose text has an '='; the rest stay default.
                        this.TextCompositeWithoutListAndNumber[t1].Item2 = _outputFile;

                        numberComposite += (ushort)outputDisplay.Length;
                        point += (ushort)_outputFile.Length;

                        //id шаблоны с [] внутри, требуют, чтобы добавился код цвета.
                        if (composite.IdNumberTemplate == 1010 || composite.IdNumberTemplate == 1011)
                        {
                            // List templates 1010 and 1011 get a one-character placeholder cell
                            // right after '=', and its position is kept for the 2-bit area below.
                            inputDisplay = "_";

                            //меню для дисплея
                            this.ResultMenuDisplayOld.Add(numberComposite, inputDisplay);
                            this.ResultMenuDisplay.Item1.Add(numberComposite, inputDisplay);
                            this.ResultMenuDisplay.Item2.Add(0);

                            //Позиция вхождения
                            this.PositionsListTextCompositeBaseInResultMenuDisplay.Add(numberComposite);

                            numberComposite += (ushort)inputDisplay.Length;
                            // Skips the placeholder character in the source text, which is assumed
                            // to sit right after '='.
                            i++;
                        }

                        //Обработка числа внутри TextComposite,
                        //Num = 0
                        string num = string.Empty;
                        // The numeric field is shown as IdNumberTemplateLength zeros; the same
                        // number of source characters is skipped, not read.
                        for (int j = 0; j < composite.IdNumberTemplateLength; j++)
                        {
                            num += "0";
                        }

                        endl = num;
                        i += num.Length;

                        //меню для дисплея
                        this.ResultMenuDisplayOld.Add(numberComposite, endl);
                        this.ResultMenuDisplay.Item1.Add(numberComposite, endl);
                        this.ResultMenuDisplay.Item2.Add(0);
                        this.Numbers.Add(numberComposite, endl);
                        numberComposite += (ushort)endl.Length;

                        // Skips one more character after the number before the rest of the text is
                        // taken as the unit.
                        i++;

                        // Consumes the rest of the text, so only the first '=' in a composite is
                        // handled.
                        for (; i < composite.Text.Length; i++)
                        {
                            UOM += composite.Text[i].ToString();
                        }

                        //UOM в TextComposite без Num
                        this.TextCompositeWithoutListAndNumber[t1].Item4 = UOM;

                        t1++;

                        //Учет UOM.
                        if (!this.UnitsMeasurement.Contains(UOM))
                        {
                            this.UnitsMeasurement.Add(UOM);
                        }

                        //меню для дисплея
                        this.ResultMenuDisplayOld.Add(numberComposite, UOM);
                        this.ResultMenuDisplay.Item1.Add(numberComposite, UOM);
                        this.ResultMenuDisplay.Item2.Add(0);
                        numberComposite += (ushort)UOM.Length;
                    }
                    else
                    {
                        outputDisplay += composite.Text[i].ToString(); // combine "val" and "=ХаХа" together till "=".
                    }
                }
            }

            foreach (var uom in this.UnitsMeasurement)
            {
                //TextComposite c UOM
                for (int i = 0; i < this.TextCompositeWithoutListAndNumber.Length; i++)
                {
                    if (this.TextCompositeWithoutListAndNumber[i].Item4 == uom)
                        this.TextCompositeWithoutListAndNumber[i].Item3 = (ushort)(point / 2);
                }

                // Same even-length padding as titles, so point stays even.
                string _uom = uom.Length % 2 == 0 ? uom : uom + " ";
                //меню для прошивки.
                this.ResultMenuFile.Add(point, _uom);
                this.TextUshortCountResultMenuFile += (ushort)(_uom.Length / 2);
                point += (ushort)_uom.Length;
            }

            if (this.FirstListExist)
            {
                // Заголовок первого листа
                this.ResultMenuFile.Add(point, "+-  ");
                point += 4;
            }

            #endregion

            #region ListBaseResultMenuFile

            foreach (var list in this.ListBase)
            {
                //меню для дисплея
                this.ResultMenuDisplayOld.Add(numberComposite, "L");
                this.ResultMenuDisplay.Item1.Add(numberComposite, "L");
                this.ResultMenuDisplay.Item2.Add(list.Number);

                this.PositionsListBaseInResultMenuDisplay.Add(numberComposite);
                // A list takes MaxLength display cells although only a single "L" entry is stored
                // at its start.
                numberComposite += list.MaxLength;

                // A four-character, one-cell list is treated as four decimal digits, each turned
                // into one raw byte; byte.Parse throws if any character is not a number from 0 to
                // 255.
                if (list.ResultString.Length == 4 && list.MaxLength == 1)
                {
                    byte[] ascByte = new byte[4];
                    for (int i = 0; i < list.ResultString.Length; i++)
                    {
                        ascByte[i] = byte.Parse(list.ResultString[i].ToString());
                    }
                    //меню для прошивки.
                    this.ResultMenuFile.Add(point, Encoding.ASCII.GetString(ascByte));
                }
                else
                {
                    //меню для прошивки.
                    this.ResultMenuFile.Add(point, list.ResultString);
                }
                
                point += (ushort)list.ResultString.Length;
            }

            #endregion

            if (this.ThirdListExist)
            {
                // Заголовок второго листа
                this.ResultMenuFile.Add(point, Encoding.ASCII.GetString(new byte[] { 0x02, 0x00, 0x01, 0x03 }));
                point += 4;
            }

            #region ListDynamicResultMenuFile

            var _listBase = new (ushort, ushort, ushort)[this.DynamicPictureBase.Count];
            int j1 = 0;
            foreach (var pic in this.DynamicPictureBase)
            {
                ushort posForID = numberComposite;
                //меню для дисплея
                this.ResultMenuDisplayOld.Add(numberComposite, pic.State.ToString());
                this.ResultMenuDisplay.Item1.Add(numberComposite, pic.State.ToString());
                this.ResultMenuDisplay.Item2.Add(pic.Number);

                this.PositionsListDynamicPictureBaseInResultMenuDisplay.Add(numberComposite);

                // Each picture takes one display cell that shows its State.
                numberComposite++;

                _listBase[j1].Item1 = pic.Identity;
                _listBase[j1].Item2 = posForID;
                _listBase[j1].Item3 = pic.State;

                j1++;
            }

            this.InfoDynamic = _listBase;

            #endregion

            #region Битая область

            // Rounds the menu up to a multiple of 8 ushorts. Example: point = 26 bytes gives 13
            // ushorts, counter = 8 - 5 = 3, so ResultMenuUshortCount = 16; point = 32 gives
            // counter 8, reset to 0, count 16.
            int counter = 8 - (point / 2 % 8);
            counter = counter == 8 ? 0 : counter;
            this.ResultMenuUshortCount = (ushort)(point / 2 + counter);

            int countDataList = this.PositionsListTextCompositeBaseInResultMenuDisplay.Count + this.PositionsListBaseInResultMenuDisplay.Count + this.PositionsListDynamicPictureBaseInResultMenuDisplay.Count;
            var dataList = new (ushort, ushort, ushort, ushort, ushort, ushort, ushort)[countDataList];
            ushort bufCur = 0x0;
            // The bit area is packed in 16-bit words; restBitInByte is the room left in the
            // current word and bufCur is the index of that word.
            int restBitInByte = 16;
            // Total budget of 64 bits (four 16-bit words); every element and every skipped tail of
            // a word is subtracted, and a negative result is rejected after the loop.
            int fullMask = 64;
            int intAddressMask = 0;
            ushort outerAndLast = 0x0;
            int dataIndex = 0;
            int amountTempBit = 0; // переменная, подсчитывает количество бит, которые уже занимает template.

            // Overwrites a log file in the temporary folder on each call.
            using (StreamWriter sw = new StreamWriter(Path.Combine(Path.GetTempPath(), "debugGraphics.txt"), false, Encoding.Default))
            {
                //TextCompositeWithList
                for (int i = 0; i < this.TextCompositeBaseWithList.Count; i++)
                {
                    TextCompositeBase list = this.TextCompositeBaseWithList[i];
                    // List-template composites are placed first and never check restBitInByte, so
                    // they always stay in word 0 and advance by 2 bits each.
                    if (intAddressMask == 0)
                    {
                        intAddressMask = 3; // = 0b_0000_0011;
                        amountTempBit += 2;
                    }
                    else
                    {
                        intAddressMask = 3 << amountTempBit;
                        amountTempBit += 2;
                    }
                    dataList[dataIndex].Item1 = (ushort)intAddressMask; // выделенные биты
                    dataList[dataIndex].Item2 = (ushort)4; // кол-во видимых структур
                    dataList[dataIndex].Item3 = (ushort)1; // кол-во символов в структуре
                    dataList[dataIndex].Item4 = this.PositionsListTextCompositeBaseInResultMenuDisplay[i]; // позиция в результирующей таблице
                    dataList[dataIndex].Item5 = bufCur;
                    dataList[dataIndex].Item6 = (ushort)2; // кол-во бит, что требуется для отображения структур.

                    // Single 2-bit structures start at even bits inside a 16-bit word, so they
                    // never straddle a word boundary.
                    dataList[dataIndex].Item7 = 0; // смещение для этих случаев равно нулю, т.к. одиночные структуры выравниваются, проблемы с выравниванием возникают только у списков
                    restBitInByte -= 2;
                    fullMask -= 2;
                    sw.WriteLine(" " + Environment.NewLine + list.Text + ": " + Environment.NewLine + " " + list.BaseFirst + " - " + list.DiscretFirst + ", " + list.BaseSecond + " - " + list.DiscretSecond + ". " + Environment.NewLine + string.Format(" Адрес: {0}, Маска: {1}, кол-во эл-тов в списке: {2}, {3} кол-во символов в одном элементе списка: {4}, {5}", dataList[dataIndex].Item5, intAddressMask.ToString("X"), dataList[dataIndex].Item2, Environment.NewLine, dataList[dataIndex].Item3, Environment.NewLine) + string.Format(" позиция в рез.меню: {0}, {1} количество бит: {2}.", dataList[dataIndex].Item4, Environment.NewLine, dataList[dataIndex].Item6));
                    dataIndex++;
                }

                //ListBase
                for (int i = 0; i < this.ListBase.Count; i++)
                {
                    ListBase list = this.ListBase[i];
                    if (intAddressMask == 0)
                    {
                        restBitInByte -= list.BitCount;
                        // The first element in the area starts at bit 0 of word 0; amountTempBit
                        // is set, not added, because nothing sits below it.
                        intAddressMask = list.Result.Count - 1;
                        amountTempBit = list.BitCount;
                    }
                    else
                    {
                        if (restBitInByte >= list.BitCount)
                        {
                            restBitInByte -= list.BitCount;
                            // Shift binds after subtraction, so this is (Result.Count - 1) <<
                            // amountTempBit; the mask is Result.Count - 1 and not 2^BitCount - 1,
                            // so it only covers all BitCount bits when Result.Count is a power of
                            // two.
                            intAddressMask = list.Result.Count - 1 << amountTempBit;
                            amountTempBit += list.BitCount;
                        }
                        else
                        {
                            // A list that does not fit in the rest of the word starts a new word;
                            // the unused tail bits are recorded as the offset and also charged
                            // against fullMask.
                            outerAndLast = (ushort)restBitInByte;
                            fullMask -= restBitInByte;
                            restBitInByte = 16 - list.BitCount;
                            amountTempBit = 0;
                            bufCur++;
                            intAddressMask = list.Result.Count - 1 << amountTempBit;
                            amountTempBit += list.BitCount;
                        }
                    }
                    this.ListBaseMaxLength.Add(list.MaxLength);
                    dataList[dataIndex].Item1 = (ushort)intAddressMask; // выделенные биты
                    dataList[dataIndex].Item2 = (ushort)list.Result.Count; // кол-во видимых структур
                    dataList[dataIndex].Item3 = list.MaxLength; // кол-во символов в структуре
                    dataList[dataIndex].Item4 = this.PositionsListBaseInResultMenuDisplay[i]; // позиция в результирующей таблице
                    dataList[dataIndex].Item5 = bufCur;
                    dataList[dataIndex].Item6 = list.BitCount; // кол-во бит, что требуется для отображения структур.

                    dataList[dataIndex].Item7 = outerAndLast; // смещение
                    fullMask -= list.BitCount;

                    List<string> ss = new List<string>();
                    for (int j = 0; j < list.Bases.Count; j++)
                    {
                        ss.Add(list.Bases[j] + " - " + list.Signals[j]);
                    }

                    sw.WriteLine(" " + Environment.NewLine + list.Text + ": " + Environment.NewLine + " " + string.Join(", ", ss) + " " + Environment.NewLine + string.Format(" Адрес: {0}, Маска: {1}, кол-во эл-тов в списке: {2} {3} кол-во символов в одном элементе списка: {4}, {5}", dataList[dataIndex].Item5, intAddressMask.ToString("X"), dataList[dataIndex].Item2, Environment.NewLine, dataList[dataIndex].Item3, Environment.NewLine) + string.Format(" позиция в рез.меню: {0}, {1} количество бит: {2}.", dataList[dataIndex].Item4, Environment.NewLine, dataList[dataIndex].Item6));
                    dataIndex++;
                }

                //DynamicPictureBase
                for (int i = 0; i < this.DynamicPictureBase.Count; i++)
                {
                    DynamicPictureBase list = this.DynamicPictureBase[i];
                    // intAddressMask is 0 only before any element was placed, so this branch runs
                    // for the first element of the whole area, not of each group.
                    if (intAddressMask == 0)
                    {
                        restBitInByte -= 2;
                        intAddressMask = 3; // = 0b_0000_0011;
                        amountTempBit += 2;
                    }
                    else
                    {
                        if (restBitInByte >= 2)
                        {
                            restBitInByte -= 2;
                            intAddressMask = 3 << amountTempBit;
                            amountTempBit += 2;
                        }
                        else
                        {
                            outerAndLast = (ushort)restBitInByte;
                            fullMask -= restBitInByte;
                            restBitInByte = 16 - 2;
                            // After moving to a new word the picture occupies bits 0..1, so the
                            // next element starts at bit 2.
                            amountTempBit = 2;
                            bufCur++;
                            intAddressMask = 3;
                        }
                    }
                    dataList[dataIndex].Item1 = (ushort)intAddressMask; // выделенные биты
                    dataList[dataIndex].Item2 = (ushort)4; // кол-во видимых структур
                    dataList[dataIndex].Item3 = (ushort)1; // кол-во символов в структуре
                    dataList[dataIndex].Item4 = this.PositionsListDynamicPictureBaseInResultMenuDisplay[i]; // позиция в результирующей таблице
                    dataList[dataIndex].Item5 = bufCur;
                    dataList[dataIndex].Item6 = (ushort)2; // кол-во бит, что требуется для отображения структур.
                    dataList[dataIndex].Item7 = outerAndLast;
                    fullMask -= 2;
                    sw.WriteLine(" " + Environment.NewLine + list.Template.Title + ": " + Environment.NewLine + " " + list.BaseFirst + " - " + list.DiscretFirst + ", " + list.BaseSecond + " - " + list.DiscretSecond + ". " + Environment.NewLine + string.Format(" Адрес: {0}, Маска: {1}, {2} кол-во эл-тов в списке: {3}, {4} кол-во символов в одном элементе списка: {5}, {6}", dataList[dataIndex].Item5, intAddressMask.ToString("X"), Environment.NewLine, dataList[dataIndex].Item2, Environment.NewLine, dataList[dataIndex].Item3, Environment.NewLine) + string.Format(" позиция в рез.меню: {0},  {1} количество бит: {2}.", dataList[dataIndex].Item4, Environment.NewLine, dataList[dataIndex].Item6));
                    dataIndex++;
                }
            }

            // Checked only after all elements are laid out; the debug file has already been
            // written by then.
            if (fullMask < 0)
            {
                throw new Exception("Недостаточно памяти в битой области.");
            }

            this.DataList = dataList;

            this.GetStringMenu();
            // The display menu may hold at most 200 characters in total, counting titles, digits,
            // units, list and picture cells.
            if(this.ResultMenuDisplay.Item1.Values.Sum(v => v.Length) > 200)
            {
                throw new Exception("Счетчик дошел до 200 символов – конец результирующего меню. Требуется уменьшить количество элементов на схеме.");
            }
            #endregion

            var l = new List<PictureBase>();
            var bindsLocal = new List<ushort>();
            // Keeps the first PictureBase for each Identity and drops later shapes with the same
            // Identity.
            foreach (Shape b in shapeCollection)
            {
                if (b is PictureBase picBase)
                {
                    if (!bindsLocal.Contains(picBase.Identity))
                    {
                        bindsLocal.Add(picBase.Identity);
                        l.Add(picBase);
                    }
                }
            }
            this.ForBlockIDE = l;
        }

        /// <summary>
        /// Формирование информации о шлейфах.
        /// </summary>
        private void GetStringMenu()
        {
            (List<string>, List<ushort>, List<List<string>>, List<List<string>>, List<ushort>, List<byte>) res = (
                    new List<string>(), 
                    new List<ushort>(),
                    new List<List<string>>(), 
                    new List<List<string>>(),
                    new List<ushort>(),
                    new List<byte>());
            // Only buttons with StrNumber 0 and a non-zero Value, ordered by Value; the six lists
            // stay index-aligned per button.
            foreach (var button in this.ButtonBaseWithoutZeroCommand)
            {
                // A null heading is stored as an empty string so each list keeps one entry per
                // button.
                res.Item1.Add(button.Heading ?? "");
                res.Item2.Add((ushort)button.CommandCount);
                res.Item3.Add(button.CommandsNumbers);
                res.Item4.Add(button.Commands);
                res.Item5.Add((ushort)button.CommandIndex);
                res.Item6.Add(button.Value);
            }
            this.InfoCommand = res;
        }

        /// <summary>
        /// Maps a length of 6..20 to a pad that drops by one for every two characters, e.g. 6 or 7
        /// gives 7 and 20 gives 0; every other length gives 8.
        /// </summary>
        public int GetPad(int length)
        {
            switch (length)
            {
                case 6:
                case 7:
                    return 7;
                case 8:
                case 9:
                    return 6;
                case 10:
                case 11:
                    return 5;
                case 12:
                case 13:
                    return 4;
                case 14:
                case 15:
                    return 3;
                case 16:
                case 17:
                    return 2;
                case 18:
                case 19:
                    return 1;
                case 20:
                    return 0;
                default:
                    return 8;
            }
        }

        /// <summary>
        /// Позиция результирующего меню для поиска цвета.
        /// </summary>
        /// <param name="element"> Элемент шейпа. </param>
        /// <returns></returns>
        public ushort GetMenuResultPositionColor(Shape element)
        {
            ushort pos = 0;
            for (int i = 0; i < this.ResultMenuDisplay.Item1.Count; i++)
            {
                if (this.ResultMenuDisplay.Item2[i] == element.BindingNumber)
                {
                    // Relies on Dictionary enumeration order matching insertion order, which holds
                    // here because entries are only added, never removed.
                    pos = this.ResultMenuDisplay.Item1.Keys.ToList()[i];
                    break;
                }
            }
            for (int i = 0; i < this.ResultMenuFileAndDisplayIDT.Item1.Count; i++)
            {
                if (this.ResultMenuFileAndDisplayIDT.Item2[i] == element.BindingNumber)
                {
                    pos = this.ResultMenuFileAndDisplayIDT.Item1.Keys.ToList()[i];
                    break;
                }
            }
            return pos;
        }
    }
}
