/*
 * Builds the menu-resource block for one program page from the diagram's shapes and the
 * precomputed DiagramInformation, and computes every offset in ushorts (byte totals halved).
 * GetValues first sizes the layout: a header, the menu records, the string records, then the text,
 * list and number records, followed by the display texts and the command-menu texts, with padding
 * added. It then fills Menus[0] as the main menu. Its first string holds the display texts, lists
 * and numbers, and it has one string per button. Each button on string 0 gets its own submenu with
 * a title, a separator and one string per command. All lists are reached through
 * binFile.IDM[index], so that entry must exist, with empty Articles and Menus, before the call.
 */
using SYREDOR.NShape;
using System;
using System.Collections.Generic;
using System.Linq;


namespace SYREDOR.Framework.BinFileGraphics
{
    /// <summary>
    /// Структура IDM
    /// </summary>
    public class BlockIDM
    {
        public ushort Id
        {
            get;
            set;
        }

        public int BlockSize
        {
            get;
            set;
        }

        public List<TypeArticle> Articles
        {
            get;
            set;
        }

        public List<TypeMenu> Menus
        {
            get;
            set;
        }

        public byte[] Reserv
        {
            get;
            set;
        }

        /// <summary>
        /// The same value for every instance whatever its index: the combined fixed sizes of the GM
        /// and IDD blocks, in hex.
        /// </summary>
        public string PositionInFile => 
            (BlockGM.BLOCK_SIZE + BlockIDD.BLOCK_SIZE).ToString("X");

        //Отображаемые свойства
        public string IdHex => this.Id.ToString("X");

        /// <summary>
        /// Both lists start empty so that GetValues can index Menus[0], Menus[i + 1] and
        /// Articles[0] by insertion order.
        /// </summary>
        public BlockIDM()
        {
            this.Articles = new List<TypeArticle>();
            this.Menus = new List<TypeMenu>();
        }

        /// <summary>
        /// Получить данные
        /// </summary>
        /// <param name="shapeCollection">Коллекция примитивов</param>
        /// <param name="info">Информация из диаграммы</param>
        /// <returns></returns>
        public BlockIDM GetValues(BinFileStruct binFile, int index, SYREDOR.NShape.IShapeCollection shapeCollection, DiagramInformation info)
        {
            // Id is set on this instance, while all records below go into binFile.IDM[index];
            // index 0 gives 0x100 and index 1 gives 0x101.
            Id = (ushort)(256 + index);

            int menuMainCount = 1;
            // Counts the main menu record plus one submenu record per button whose StrNumber is 0;
            // the loop that builds the submenus runs modeCommandCount - 1 times.
            int modeCommandCount = 1 + shapeCollection.OfType<SYREDOR.NShape.ButtonBase>().Count(btn => btn.StrNumber == 0); //плюс один - рамка дисплея не нулевой строки в ресурсном файле меню;
            int strNullCount = 1;
            int strNullButtonBaseCount = shapeCollection.OfType<SYREDOR.NShape.ButtonBase>().Count(btn => btn.StrNumber == 0);

            // Command counts are ordered by button Value, and position i here must match position
            // i in info.InfoCommand's lists, because the submenu loop reads both with the same
            // index.
            var commandsForCommandMenu = shapeCollection
                .OfType<ButtonBase>()
                .Where(btn => btn.StrNumber == 0)
                .OrderBy(btn => btn.Value)
                .Select(btn => btn.CommandCount)
                .ToList();

            // Each submenu has a title string, a separator string and one string per command, so a
            // button with 3 commands adds 5 strings.
            int commandForCommandMenuStringCount = shapeCollection.OfType<ButtonBase>().Where(btn => btn.StrNumber == 0).Sum(btn => (btn.CommandCount + 2));

            int countCommand = commandForCommandMenuStringCount;

            int countStrNull = strNullCount + commandForCommandMenuStringCount;

            // The number of per-button strings in the main menu, one for each entry in
            // ButtonBaseStrNumbers.
            int countStrNullButtonBase = info.ButtonBaseStrNumbers.Count;

            // Record sizes in bytes are 20 per menu or string, 16 per text or number and 24 per
            // list, plus a 6-byte header and 8 bytes per main menu. The total is halved to give
            // ushorts to the start of the display-text area.
            int byte_offset = ((6 + menuMainCount * 8) + (modeCommandCount * 20) + (strNullCount * 20) + info.TextCompositeCount * 16 + info.ListCount * 24 + info.NumberCount * 16 + strNullButtonBaseCount * 20 + commandForCommandMenuStringCount * 20 + countCommand * 16 + countStrNullButtonBase * 20) / 2;
            // A multiple of 8 still gets 8 added: 100 becomes 104, and 96 also becomes 104.
            int pad_count = 8 - (byte_offset % 8);
            byte_offset += pad_count;

            

            // Ushort length of all command-menu texts: 10 for each 20-character title and
            // separator, and 9 for each 18-character command. One button with 3 commands gives
            // 2*10 + 3*9 = 47, which is padded by 1 to 48.
            int _pad_count = strNullButtonBaseCount * 2 * 10 + (countCommand - strNullButtonBaseCount * 2) * 9;
            pad_count = 8 - (_pad_count % 8);
            // Unlike the padding above, an exact multiple of 8 gets no extra padding here.
            pad_count = pad_count == 8 ? 0 : pad_count;
            _pad_count += pad_count;

            // The article points past the display texts and the padded command texts, so its
            // Offset marks the end of the data; the BlockSize computed at the end is derived from
            // it.
            binFile.IDM[index].Articles.Add(
               new TypeArticle()
               {
                   Id = 0x3E9,
                   Size = 0x10,
                   Offset = byte_offset/* смещение соответственно размеру блока + размер ResultMenu */ + info.ResultMenuUshortCount + _pad_count,
                   Text = $"Меню программы {index + 1}"
               });

            // Menus[0] is the main menu (Type 1). Its strings are the title string plus one per
            // button string, and its string records start right after the header and all menu
            // records.
            var list = binFile.IDM[index].Menus;

            // Главное меню
            list.Add(
                new TypeMenu()
                {
                    Id = 0x3EA,
                    StringsCount = (ushort)(modeCommandCount + countStrNullButtonBase),
                    Offset = ((6 + menuMainCount * 8) + (modeCommandCount * 20)) / 2,
                    Command = 0,
                    Type = 1,
                    Reserv = new byte[8]
                });

            // Strings[0] of the main menu is the title string, whose texts, lists and numbers are
            // added in the composite loop; its Offset skips every string record.
            var strList = binFile.IDM[index].Menus[0].Strings;

            // Заголовок
            // Строка заголовка
            strList.Add(
                new TypeString()
                {
                    Id = 0x3EB,
                    Count = (ushort)info.ResultMenuDisplay.Item1.Count,
                    Offset = ((6 + menuMainCount * 8) + (modeCommandCount * 20) + (strNullCount * 20) + (strNullButtonBaseCount * 20) + (countStrNullButtonBase * 20)) / 2,
                    AddressSubMenu = 0xFFFFFFFF,
                    Reserv = new byte[8],
                    Value = (byte)0
                });

            // Кнопки
            // Строки кнопок
            for (int c = 0; c < info.ButtonBaseStr.Count; c++)
            {
                // The button's number is subtracted from 0xFFFFFFFF, so number 3 stores 0xFFFFFFFC
                // in AddressSubMenu.
                strList.Add(
                    new TypeString()
                    {
                        Id = 0x3EB,
                        Count = 0,
                        Offset = 0,
                        AddressSubMenu = 0xFFFFFFFF - info.ButtonBaseStrNumbers[c],
                        Reserv = new byte[8],
                        Value = info.ButtonBaseStr[c].Value
                    });
            }

            int resultMenuTextRealCount = 0;
            int listCount = 0;
            int numberPosition = 0;
            // Number OffsetData values start at 4 and step by 2, so the numbers get 4, 6, 8 and so
            // on.
            int countResultMenuDisplay = 4;
            int compositePosition = 0;
            int strPosition = 0;

            // Each composite uses consecutive ResultMenuDisplay entries in order: a leading text,
            // an optional list, a number and a trailing text. strPosition therefore moves 3 or 4
            // places per composite, and the Keys and Values lists are read at the same position.
            foreach (TextCompositeBase composite in info.TextCompositeBase)
            {
                var textList = binFile.IDM[index].Menus[0].Strings[0].Texts;

                // Текст
                textList.Add(
                    new TypeText()
                    {
                        Id = 0x3EC,
                        Size = 8,
                        Offset = byte_offset + info.TextCompositeWithoutListAndNumber[compositePosition].Item1,
                        Count = (ushort)(info.ResultMenuDisplay.Item1.Values.ToList()[strPosition].Length % 2 == 0
                            ? info.ResultMenuDisplay.Item1.Values.ToList()[strPosition].Length
                            : info.ResultMenuDisplay.Item1.Values.ToList()[strPosition].Length + 1),
                        Position = info.ResultMenuDisplay.Item1.Keys.ToList()[strPosition],
                        ShowCount = (ushort)info.ResultMenuDisplay.Item1.Values.ToList()[strPosition].Length,
                        Reserv = new byte[2],
                        Text = info.ResultMenuDisplay.Item1.Values.ToList()[strPosition]
                    });
                resultMenuTextRealCount += info.ResultMenuDisplay.Item1.Values.ToList()[strPosition].Length % 2 == 0
                    ? info.ResultMenuDisplay.Item1.Values.ToList()[strPosition].Length / 2 : (info.ResultMenuDisplay.Item1.Values.ToList()[strPosition].Length + 1) / 2;
                // Text Count is the length rounded up to even and ShowCount the true length, so a
                // 5-character text gets Count 6 and ShowCount 5.
                strPosition++;

                // Лист
                if (composite.IdNumberTemplate == 0x3f2 || composite.IdNumberTemplate == 0x3f3)
                {
                    // Only templates 0x3f2 and 0x3f3 carry a list. All such lists share the offset
                    // just past the display texts and take their fields from DataList in order:
                    // Item1 is Mask, Item2 Count, Item3 StringSize, Item4 Position and Item5
                    // OffsetData.
                    var listList = binFile.IDM[index].Menus[0].Strings[0].Lists;

                    listList.Add(
                        new TypeList()
                        {
                            Id = 0x3ED,
                            Size = 12,
                            Offset = byte_offset + info.TextUshortCountResultMenuFile,
                            OffsetData = info.DataList[listCount].Item5,
                            Mask = info.DataList[listCount].Item1,
                            Count = info.DataList[listCount].Item2,
                            StringSize = info.DataList[listCount].Item3,
                            Position = info.DataList[listCount].Item4,
                            Property = 0x0,
                            Reserv = new byte[2]
                        });
                    listCount++;
                    resultMenuTextRealCount += info.ResultMenuDisplay.Item1.Values.ToList()[strPosition].Length % 2 == 0
                    ? info.ResultMenuDisplay.Item1.Values.ToList()[strPosition].Length / 2 : (info.ResultMenuDisplay.Item1.Values.ToList()[strPosition].Length + 1) / 2;
                    // The list takes up a display slot, so strPosition skips it before the number
                    // is read.
                    strPosition++;
                }

                // Число
                var numberList = binFile.IDM[index].Menus[0].Strings[0].Numbers;
                // The number record takes its Id from the composite's template, and its Position
                // comes from the Numbers keys in insertion order.
                numberList.Add(
                    new TypeNumber()
                    {
                        Id = composite.IdNumberTemplate,
                        Size = 8,
                        OffsetData = countResultMenuDisplay,
                        Position = info.Numbers.Keys.ToList()[numberPosition],
                        Property = 0,
                        Reserv = new byte[4]
                    });
                countResultMenuDisplay += 2;
                numberPosition++;
                resultMenuTextRealCount += info.ResultMenuDisplay.Item1.Values.ToList()[strPosition].Length % 2 == 0
                    ? info.ResultMenuDisplay.Item1.Values.ToList()[strPosition].Length / 2 : (info.ResultMenuDisplay.Item1.Values.ToList()[strPosition].Length + 1) / 2;
                strPosition++;

                // Текст
                var textsList = binFile.IDM[index].Menus[0].Strings[0].Texts;
                textsList.Add(
                    new TypeText()
                    {
                        Id = 0x3EC,
                        Size = 8,
                        Offset = byte_offset + info.TextCompositeWithoutListAndNumber[compositePosition].Item3,
                        Count = (ushort)(info.ResultMenuDisplay.Item1.Values.ToList()[strPosition].Length % 2 == 0
                            ? info.ResultMenuDisplay.Item1.Values.ToList()[strPosition].Length
                            : info.ResultMenuDisplay.Item1.Values.ToList()[strPosition].Length + 1),
                        Position = info.ResultMenuDisplay.Item1.Keys.ToList()[strPosition],
                        ShowCount = (ushort)info.ResultMenuDisplay.Item1.Values.ToList()[strPosition].Length,
                        Reserv = new byte[2],
                        Text = info.ResultMenuDisplay.Item1.Values.ToList()[strPosition]
                    });
                resultMenuTextRealCount += info.ResultMenuDisplay.Item1.Values.ToList()[strPosition].Length % 2 == 0
                    ? info.ResultMenuDisplay.Item1.Values.ToList()[strPosition].Length / 2 : (info.ResultMenuDisplay.Item1.Values.ToList()[strPosition].Length + 1) / 2;
                strPosition++;
                compositePosition++;

            }

            // listCount continues from the composite loop, so DataList must hold the composite
            // lists first, then the standalone lists, then the dynamic pictures.
            int listCount1 = 0;

            foreach (ListBase list1 in info.ListBase)
            {
                var listList1 = binFile.IDM[index].Menus[0].Strings[0].Lists;

                listList1.Add(
                    new TypeList()
                    {
                        Id = 0x3ED,
                        Size = 12,
                        Offset = byte_offset + info.TextUshortCountResultMenuFile + info.FirstListUshortCountResultMenuFile + listCount1,
                        OffsetData = info.DataList[listCount].Item5,
                        Mask = info.DataList[listCount].Item1,
                        Count = info.DataList[listCount].Item2,
                        StringSize = info.DataList[listCount].Item3,
                        Position = info.DataList[listCount].Item4,
                        Property = 0x0,
                        Reserv = new byte[2]
                    });
                // Each list's data is Count * StringSize / 2 ushorts long, and the next list
                // starts after it: Count 4 with StringSize 10 moves the next offset by 20.
                listCount1 += info.DataList[listCount].Item2 * info.DataList[listCount].Item3 / 2;
                listCount++;
            }

            // Every dynamic picture list gets the same offset, just past the text area and both
            // list areas.
            foreach (DynamicPictureBase dyn in info.DynamicPictureBase)
            {
                var listList1 = binFile.IDM[index].Menus[0].Strings[0].Lists;

                listList1.Add(
                    new TypeList()
                    {
                        Id = 0x3ED,
                        Size = 12,
                        Offset = byte_offset + info.TextUshortCountResultMenuFile + (ushort)(info.FirstListUshortCountResultMenuFile + info.SecondListUshortCountResultMenuFile),
                        OffsetData = info.DataList[listCount].Item5,
                        Mask = info.DataList[listCount].Item1,
                        Count = info.DataList[listCount].Item2,
                        StringSize = info.DataList[listCount].Item3,
                        Position = info.DataList[listCount].Item4,
                        Property = 0x0,
                        Reserv = new byte[2]
                    });
                listCount++;
            }

            int forCommandMenu = 0; // смещение страниц относительно страниц главного меню
            int kk1 = 0;
            int countKostil = 0;
            // Same sum as byte_offset but without the command strings and command texts and
            // without padding, so it ends at the main menu's data. Submenu string records are
            // placed after it.
            int _byte_offset_1 = ((6 + menuMainCount * 8) + (modeCommandCount * 20) + (strNullCount * 20) + (strNullButtonBaseCount * 20) +
                                info.TextCompositeCount * 16 + info.ListCount * 24 + info.NumberCount * 16 + countStrNullButtonBase * 20) / 2;
            int smesheniQ = 0;
            // Worked example with buttons of 1 and 3 commands: at i=0 smesheniQ is 30 and
            // forCommandMenu is 0. At i=1 smesheniQ is 80 and forCommandMenu is 3*10 + 3*8 = 54.
            for (int i = 0; i < modeCommandCount - 1; i++)
            {
                smesheniQ += (2 + commandsForCommandMenu[i]) * 10;
                if (i != 0)
                {
                    forCommandMenu += ((commandsForCommandMenu[i - 1] + 2) * 10) + ((commandsForCommandMenu[i - 1] + 2) * 8);
                }
                // Строка заголовка
                binFile.IDM[index].Menus[0].Strings.Add(
                    new TypeString()
                    {
                        Id = 0x3EB,
                        Count = 0,
                        Offset = 0,
                        AddressSubMenu = (uint)(6 + menuMainCount * 8 + 20 + i * 20) / 2,
                        Reserv = new byte[8],
                        Value = info.InfoCommand.Item6[i]
                    });

                // This menu must be added before Menus[i + 1] is read below, because the index
                // assumes exactly one submenu per earlier iteration after the main menu.
                list.Add(
                    new TypeMenu()
                    {
                        Id = 0x3EA,
                        StringsCount = (ushort)(commandsForCommandMenu[i] + 2),
                        Offset = _byte_offset_1 + forCommandMenu,
                        Command = (ushort)(0x20 + info.InfoCommand.Item5[i] - 1),
                        Type = 0,
                        Reserv = new byte[8]
                    });

                // Each submenu string record advances kk1 by 8, so the strings are laid out one
                // after another from _byte_offset_1 + smesheniQ.
                strList = binFile.IDM[index].Menus[i + 1].Strings;
                // Строка заголовка
                strList.Add(
                    new TypeString()
                    {
                        Id = 0x3EB,
                        Count = (ushort)(1),
                        Offset = _byte_offset_1 + smesheniQ + kk1,
                        AddressSubMenu = 0,
                        Reserv = new byte[8]
                    });
                kk1 += 8;

                // The title is left-padded by info.GetPad and then right-padded to 20 characters.
                // countKostil then moves 10 ushorts through the command-text area that starts
                // after ResultMenuUshortCount.
                var textList = binFile.IDM[index].Menus[i + 1].Strings[0].Texts;

                // Текст заголовк комманд
                textList.Add(
                    new TypeText()
                    {
                        Id = 0x3EC,
                        Size = 8,
                        Offset = byte_offset + info.ResultMenuUshortCount + countKostil,
                        Count =  20, // len(stroka)/2
                        Position = 0,
                        ShowCount = 20,
                        Reserv = new byte[2],
                        Text = info.InfoCommand.Item1[i].PadLeft(info.InfoCommand.Item1[i].Length + info.GetPad(info.InfoCommand.Item1[i].Length), ' ').PadRight(20, ' ')
                    });
                countKostil += 10; // len(stroka)/2

                // Строка заголовка
                strList.Add(
                    new TypeString()
                    {
                        Id = 0x3EB,
                        Count = (ushort)(1),
                        Offset = _byte_offset_1 + smesheniQ + kk1,
                        AddressSubMenu = 0,
                        Reserv = new byte[8]
                    });
                kk1 += 8;

                // Текст заголовка комманд
                textList = binFile.IDM[index].Menus[i + 1].Strings[1].Texts;
                textList.Add(
                    new TypeText()
                    {
                        Id = 0x3EC,
                        Size = 8,
                        Offset = byte_offset + info.ResultMenuUshortCount + countKostil,
                        Count = 20, // len(stroka)/2
                        Position = 0,
                        ShowCount = 20,
                        Reserv = new byte[2],
                        Text = "===================="
                    });
                countKostil += 10; // len(stroka)/2
                for (int j1 = 0; j1 < commandsForCommandMenu[i]; j1++)
                {
                    // Commands are right-padded to 18 characters, which is 9 ushorts; this matches
                    // the 9 per command counted in _pad_count.
                    string command = info.InfoCommand.Item4[i][j1].PadRight(18, ' ');

                    strList.Add(
                    new TypeString()
                    {
                        Id = 0x3EB,
                        Count = (ushort)(1),
                        Offset = _byte_offset_1 + smesheniQ + kk1,
                        AddressSubMenu = 0,
                        Reserv = new byte[8]
                    });
                    kk1 += 8;


                    // The command strings come after the title and separator, hence the index j1 +
                    // 2.
                    textList = binFile.IDM[index].Menus[i + 1].Strings[j1 + 2].Texts;
                    textList.Add(
                    new TypeText()
                    {
                        Id = 0x3EC,
                        Size = 8,
                        Offset = byte_offset + info.ResultMenuUshortCount + countKostil,
                        Count = 18, // len(stroka)/2
                        Position = 1,
                        ShowCount = 18,
                        Reserv = new byte[2],
                        Text = command == null ? "" : command
                    });
                    countKostil += 9; // len(stroka)/2
                }
            }

            // The block size in bytes is the article offset doubled plus 16, and it relies on
            // Articles[0] being the article added above.
            binFile.IDM[index].BlockSize = binFile.IDM[index].Articles[0].Offset * 2 + 16;

            return this;
        }
    }

}
