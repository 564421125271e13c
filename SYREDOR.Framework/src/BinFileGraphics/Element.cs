using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using SYREDOR.NShape;
using System.Drawing;
using Unicon.Common.Connection;

namespace SYREDOR.Framework.BinFileGraphics
{
    #region Структура диаграммы

    /// <summary>
    /// Структура диаграммы
    /// </summary>
    public class Element
    {
        #region [Properties]
        /// <summary>
        /// фигура
        /// </summary>
        public List<ElementBackground> Backgrounds { get; set; }
        /// <summary>
        /// линии
        /// </summary>
        public List<ElementLine> Lines { get; set; }
        /// <summary>
        /// прямоугольник
        /// </summary>
        public List<ElementRectangle> Rectangles { get; set; }
        /// <summary>
        /// эллипс
        /// </summary>
        public List<ElementCircle> Circles { get; set; }
        /// <summary>
        /// текст
        /// </summary>
        public List<ElementText> Texts { get; set; }
        /// <summary>
        /// элемент ElementImage
        /// </summary>
        public List<ElementImage> Images { get; set; }
        /// <summary>
        /// колличество
        /// </summary>
        public int Count => Backgrounds.Count + Lines.Count + Rectangles.Count + Circles.Count + Texts.Count + Images.Count;
        #endregion
        #region [Ctor's]
        /// <summary>
        /// Creates an empty diagram. GetValues appends to these lists, so calling it twice adds
        /// every element twice.
        /// </summary>
        public Element()
        {
            // Every list starts empty, so Count and the loops can rely on none of them being null.
            this.Backgrounds = new List<ElementBackground>();
            this.Lines = new List<ElementLine>();
            this.Rectangles = new List<ElementRectangle>();
            this.Circles = new List<ElementCircle>();
            this.Texts = new List<ElementText>();
            this.Images = new List<ElementImage>();
        }
        #endregion [Ctor's]

        #region [Help members]

        /// <summary>
        /// Заполнение элементов диаграммы
        /// </summary>
        /// <param name="shapeCollection">файл опеределения диаграммы </param>
        /// <param name="info">нформация диаграммы</param>
        /// <param name="diagramNumber">номер диаграммы</param>
        public void GetValues(IShapeCollection shapeCollection, DiagramInformation info, int diagramNumber)
        {
            // This variable is overwritten for each element before use, so no menu position
            // carries over from one shape to the next.
            ushort returnedPositionOfTheMenu = 0x0000; //положение в меню возврата из текущего окна
            List<int> paramsColors = new List<int>();
            // The colour table is taken from the application's startup folder, and only when
            // info.FileColorsExist is set. Otherwise Backgrounds stays empty.
            string path = System.Windows.Forms.Application.StartupPath + "\\Colors.txt";
            if (info.FileColorsExist)
            {
                using (StreamReader sr = new StreamReader(path))
                {
                    // Exactly 64 lines are read, giving 8 background entries of 8 values each. A
                    // shorter file makes ReadLine return null, and Int32.Parse then throws. A
                    // non-numeric line throws FormatException. Lines past the 64th are ignored.
                    for (int i = 0; i < 64; i++)
                    {
                        string line = sr.ReadLine();
                        paramsColors.Add(Int32.Parse(line));
                    }
                }

                // Each group of 8 values is, in order: id, block size, then the fill, line, text
                // and three state colours.
                for (int i = 0; i < paramsColors.Count; i += 8)
                {
                    this.Backgrounds.Add(new ElementBackground
                    {
                        Id = (ushort)paramsColors[i],
                        BlockSize = (ushort)paramsColors[i + 1],
                        Color = Converter.ColorToGE2Color(paramsColors[i + 2]),
                        ColorLine = Converter.ColorToGE2Color(paramsColors[i + 3]),
                        ColorText = Converter.ColorToGE2Color(paramsColors[i + 4]),
                        ColorState1 = Converter.ColorToGE2Color(paramsColors[i + 5]),
                        ColorState2 = Converter.ColorToGE2Color(paramsColors[i + 6]),
                        ColorState3 = Converter.ColorToGE2Color(paramsColors[i + 7])
                    });
                }
            }

            //кнопки из нормативно-справочной информации
            foreach (ButtonBase buttonBase in info.ButtonBaseStr)
            {
                this.Images.Add(new ElementImage
                {
                    Id = buttonBase.Identity,
                    BlockSize = (ushort)(16 + (buttonBase.ColorNumberBase << 8)),
                    X = (ushort)(buttonBase.X - buttonBase.GetBoundingRectangle(false).Width / 2),
                    Y = (ushort)(buttonBase.Y - buttonBase.GetBoundingRectangle(false).Height / 2),
                    IsButtonAndRotation = (ushort)(0x4000 + (buttonBase.Test1 ? (0x8000) : 0)),
                    Address = 0x0006,
                    Value = buttonBase.Value,
                    MenuResultPositionColor = 0x0006,
                    Diagramm = diagramNumber
                });
            }

            //кнопки с нулевой командой
            foreach (ButtonBase buttonBase in info.ButtonBaseWithoutZeroCommand)
            {
                this.Images.Add(new ElementImage
                {
                    Id = buttonBase.Identity,
                    BlockSize = (ushort)(16 + (buttonBase.ColorNumberBase << 8)),
                    X = (ushort)(buttonBase.X - buttonBase.GetBoundingRectangle(false).Width / 2),
                    Y = (ushort)(buttonBase.Y - buttonBase.GetBoundingRectangle(false).Height / 2),
                    IsButtonAndRotation = (ushort)(0x4000 + (buttonBase.Test1 ? (0x8000) : 0)),
                    Address = 0x0006,
                    Value = buttonBase.Value,
                    MenuResultPositionColor = 0x0006,
                    Diagramm = diagramNumber
                });
            }

            //остальные фигуры
            foreach (Shape shape in shapeCollection)
            {
                // Shapes are matched by their exact runtime class name, not by base type. A
                // subclass with a different name falls through the switch and is silently skipped.
                // Rectangles is never filled by this method.
                string typeShape = shape.GetType().Name;
                switch (typeShape)
                {
                    case "Polyline":
                        // The 'as' cast yields null when the shape is not a PolylineBase. The next
                        // line would then throw NullReferenceException.
                        PolylineBase polylineBase = shape as PolylineBase;
                        ushort lineColor = Converter.ColorToGE2Color(polylineBase.Test2);
                        returnedPositionOfTheMenu = info.GetMenuResultPositionColor(polylineBase);
                        // A line wider than it is tall is stored as horizontal, with Rotation 0
                        // and Length taken from the width. Anything else is stored as vertical,
                        // with Rotation 1 and Length taken from the height. A square bounding box
                        // therefore becomes vertical.
                        if (shape.GetBoundingRectangle(false).Height < shape.GetBoundingRectangle(false).Width)
                        {
                            this.Lines.Add(new ElementLine
                            {
                                Id = 0x300,
                                BlockSize = (ushort)(16 + (polylineBase.ColorNumberBase << 8)),
                                X = shape.GetCorrectX(shape),
                                Y = shape.GetCorrectY(shape),
                                Rotation = 0x0000,
                                Width = (byte)shape.LineStyle.LineWidth,
                                MenuResultPositionColor = returnedPositionOfTheMenu,
                                Length = (ushort)shape.GetBoundingRectangle(false).Width,
                                Color = lineColor,
                                Diagramm = diagramNumber
                            });
                        }
                        else
                        {
                            this.Lines.Add(new ElementLine
                            {
                                Id = 0x300,
                                BlockSize = (ushort)(16 + (polylineBase.ColorNumberBase << 8)),
                                X = shape.GetCorrectX(shape),
                                Y = shape.GetCorrectY(shape),
                                Rotation = 0x0001,
                                Width = (byte)shape.LineStyle.LineWidth,
                                MenuResultPositionColor = returnedPositionOfTheMenu,
                                Length = (ushort)shape.GetBoundingRectangle(false).Height,
                                Color = lineColor,
                                Diagramm = diagramNumber
                            });
                        }
                        break;
                    case "DisconnectorSymbol":
                        CircleBase circleBase = shape as CircleBase;
                        returnedPositionOfTheMenu = info.GetMenuResultPositionColor(circleBase);
                        this.Circles.Add(new ElementCircle
                        {
                            Id = 0x0302,
                            BlockSize = (ushort)(16 + (circleBase.ColorNumberBase << 8)),
                            X = (ushort)(shape.X - shape.GetBoundingRectangle(false).Width / 2),
                            Y = (ushort)(shape.Y - shape.GetBoundingRectangle(false).Height / 2),
                            Reserv1 = (byte)(0x00),
                            Reserv2 = returnedPositionOfTheMenu,
                            Radius = (ushort)(circleBase.Diameter / 2),
                            Reserv3 = (ushort)(0x0000),
                            Diagramm = diagramNumber
                        });
                        break;
                    case "Picture":
                        PictureBase pictureBase = shape as PictureBase;
                        returnedPositionOfTheMenu = info.GetMenuResultPositionColor(pictureBase);
                        ushort angle;
                        // Only 0, 90, 180 and 270 have codes. Note the order: 180 maps to 1 and 90
                        // maps to 2. Any other angle is stored as 0.
                        switch (pictureBase.Angle)
                        {
                            case 0:
                                angle = 0x0000;
                                break;
                            case 180:
                                angle = 0x0001;
                                break;
                            case 90:
                                angle = 0x0002;
                                break;
                            case 270:
                                angle = 0x0003;
                                break;
                            default:
                                angle = 0x0000;
                                break;
                        }
                        this.Images.Add(new ElementImage
                        {
                            Id = pictureBase.Identity,
                            BlockSize = (ushort)(16 + (pictureBase.ColorNumberBase << 8)),
                            X = (ushort)(shape.X - shape.GetBoundingRectangle(false).Width / 2),
                            Y = (ushort)(shape.Y - shape.GetBoundingRectangle(false).Height / 2),
                            IsButtonAndRotation = (ushort)(angle + (pictureBase.Test1 ? (0x8000) : 0)),
                            Address = 0x0000,
                            Value = 0x0000,
                            MenuResultPositionColor = returnedPositionOfTheMenu,
                            Diagramm = diagramNumber
                        });
                        break;
                }
            }


            //тексты внутренние
            for (int j = 0; j < info.TextBase.Count; j++)
            {
                TextBase textBase = info.TextBase[j];
                ushort color = Converter.ColorToGE2Color(textBase.Test2);
                returnedPositionOfTheMenu = info.GetMenuResultPositionColor(textBase);
                this.Texts.Add(new ElementText
                {
                    Id = 0x0303,
                    BlockSize = (ushort)(16 + (textBase.ColorNumberBase << 8)),
                    X = textBase.GetBoundingRectangle(false).Width % 2 != 0 ? (ushort)(textBase.X - textBase.GetBoundingRectangle(false).Width / 2 + 1) : (ushort)(textBase.X - textBase.GetBoundingRectangle(false).Width / 2),
                    Y = textBase.GetBoundingRectangle(false).Height % 2 != 0 ? (ushort)(textBase.Y - textBase.GetBoundingRectangle(false).Height / 2 + 1) : (ushort)(textBase.Y - textBase.GetBoundingRectangle(false).Height / 2),
                    Count = (ushort)(textBase.Text.Length + (textBase.Test3 << 8)),
                    MenuResultPosition = info.PositionsTextBase[j],
                    MenuResultPositionColor = returnedPositionOfTheMenu,
                    Color = color,
                    Text = textBase.Text,
                    Diagramm = diagramNumber
                });
            }

            //тексты внешние
            for (int j = 0; j < info.TextCompositeBase.Count; j++)
            {
                TextCompositeBase textCompositeBase = info.TextCompositeBase[j];
                ushort color = Converter.ColorToGE2Color(textCompositeBase.Test2);
                returnedPositionOfTheMenu = info.GetMenuResultPositionColor(textCompositeBase);
                this.Texts.Add(new ElementText
                {
                    Id = 0x0303,
                    BlockSize = (ushort)(16 + (textCompositeBase.ColorNumberBase << 8)),
                    X = (ushort)(textCompositeBase.X - textCompositeBase.GetBoundingRectangle(false).Width / 2),
                    Y = (ushort)(textCompositeBase.Y - textCompositeBase.GetBoundingRectangle(false).Height / 2),
                    Count = (ushort)(textCompositeBase.Text.Length + (textCompositeBase.Test3 << 8)),
                    MenuResultPosition = info.PositionsTextCompositeBase[j],
                    MenuResultPositionColor = returnedPositionOfTheMenu,
                    Color = color,
                    Text = textCompositeBase.Text,
                    Diagramm = diagramNumber
                });
            }

            //Dynamic Pictures
            for (int i = 0; i < info.DynamicPictureBase.Count; i++)
            {
                DynamicPictureBase dynamicPictureBase = info.DynamicPictureBase[i];
                // The default of 0 means an angle other than the four listed ones is stored as 0,
                // the same as for static pictures.
                ushort angle = 0x0000;
                returnedPositionOfTheMenu = info.GetMenuResultPositionColor(dynamicPictureBase);
                switch (dynamicPictureBase.Angle)
                {
                    case 0:
                        angle = 0x0000;
                        break;
                    case 180:
                        angle = 0x0001;
                        break;
                    case 90:
                        angle = 0x0002;
                        break;
                    case 270:
                        angle = 0x0003;
                        break;
                }
                this.Images.Add(new ElementImage
                {
                    Id = dynamicPictureBase.Identity,
                    BlockSize = (ushort)(16 + (dynamicPictureBase.ColorNumberBase << 8)),
                    X = (ushort)(dynamicPictureBase.X - dynamicPictureBase.GetBoundingRectangle(false).Width / 2),
                    Y = (ushort)(dynamicPictureBase.Y - dynamicPictureBase.GetBoundingRectangle(false).Height / 2),
                    IsButtonAndRotation = (ushort)(angle + (dynamicPictureBase.Test1 ? (0x8000) : 0)),
                    Address = info.InfoDynamic[i].Item2,
                    Value = 0x0000,
                    MenuResultPositionColor = returnedPositionOfTheMenu,
                    Diagramm = diagramNumber
                });
            }

            //ListBase
            for (int i = 0; i < info.ListBase.Count; i++)
            {
                // Each list becomes a single text block sized for its longest entry, so the device
                // can show any of its entries in place.
                ListBase listBase = info.ListBase[i];
                ushort color = Converter.ColorToGE2Color(listBase.Test2);
                returnedPositionOfTheMenu = info.GetMenuResultPositionColor(listBase);
                this.Texts.Add(new ElementText
                {
                    Id = 0x0303,
                    BlockSize = (ushort)(16 + (listBase.ColorNumberBase << 8)),
                    X = (ushort)(listBase.X - listBase.GetBoundingRectangle(false).Width / 2),
                    Y = (ushort)(listBase.Y - listBase.GetBoundingRectangle(false).Height / 2),
                    Count = (ushort)(info.ListBaseMaxLength[i] + (listBase.Test3 << 8)),
                    MenuResultPosition = info.PositionsListBaseInResultMenuDisplay[i],
                    MenuResultPositionColor = returnedPositionOfTheMenu,
                    Color = color,
                    Diagramm = diagramNumber
                });
            }


        }

        #endregion [Help members]
    }

    #endregion

    #region Классы блоков

    /// <summary>
    /// Фигура
    /// </summary>
    public class ElementBackground
    {
        /// <summary>
        ///  идентификатор
        /// </summary>
        public ushort Id { get; set; }
        /// <summary>
        /// размер блока для линии (в этом размере включены заголовки и сдвиги)(16) (0x10)
        /// </summary>
        public ushort BlockSize { get; set; }
        /// <summary>
        /// цвет фигуры
        /// </summary>
        public ushort Color { get; set; }
        /// <summary>
        /// цвет линии
        /// </summary>
        public ushort ColorLine { get; set; }
        /// <summary>
        /// цвет текста
        /// </summary>
        public ushort ColorText { get; set; }
        /// <summary>
        /// цвет состояния 1
        /// </summary>
        public ushort ColorState1 { get; set; }
        /// <summary>
        /// цвет состояния 2
        /// </summary>
        public ushort ColorState2 { get; set; }
        /// <summary>
        /// цвет состояния 3
        /// </summary>
        public ushort ColorState3 { get; set; }
        /// <summary>
        /// Номер диаграммы
        /// </summary>
        public int Diagramm { get; set; }
        /// <summary>
        /// Идентификатор в формете 16-го числа
        /// </summary>
        public string IdHex => Id.ToString("X");
    }

    /// <summary>
    /// линии
    /// </summary>
    public class ElementLine
    {
        /// <summary>
        ///  идентификатор линии(0x300)(768)
        /// </summary>
        public ushort Id { get; set; }
        /// <summary>
        ///размер блока для линии (в этом размере включены заголовки и сдвиги)(16) (0x10)
        /// </summary>
        public ushort BlockSize { get; set; }
        /// <summary>
        /// длина сдвига
        /// </summary>
        public ushort X { get; set; }
        /// <summary>
        /// ширина сдвига
        /// </summary>
        public ushort Y { get; set; }
        /// <summary>
        /// Направление =0x00 горизотнальная линия, =0x01 вертикальная 
        /// </summary>
        public byte Rotation { get; set; }
        /// <summary>
        /// Ширина
        /// </summary>
        public byte Width { get; set; }
        /// <summary>
        /// Положение в меню и цвет
        /// </summary>
        public ushort MenuResultPositionColor { get; set; }
        /// <summary>
        /// длина линии
        /// </summary>
        public ushort Length { get; set; }
        /// <summary>
        /// цвет линии
        /// </summary>
        public ushort Color { get; set; }
        /// <summary>
        /// Тип линии
        /// </summary>
        public string Type => Rotation == 0x0000 ? "Горизонтальная линия" : "Вертикальная линия";
        /// <summary>
        /// Номер диаграммы
        /// </summary>
        public int Diagramm { get; set; }
        /// <summary>
        /// Идентификатор в формете 16-го числа
        /// </summary>
        public string IdHex => Id.ToString("X");
    }

    /// <summary>
    /// Прямоугольник
    /// </summary>
    public class ElementRectangle
    {
        /// <summary>
        ///  идентификатор прямоугольника
        /// </summary>
        public ushort Id { get; set; }
        /// <summary>
        ///размер блока для линии (в этом размере включены заголовки и сдвиги)(16) (0x10)
        /// </summary>
        public ushort BlockSize { get; set; }
        /// <summary>
        /// сдвиг по x
        /// </summary>
        public ushort X { get; set; }
        /// <summary>
        /// сдвиг по y
        /// </summary>
        public ushort Y { get; set; }
        /// <summary>
        /// резерв = 0x00
        /// </summary>
        public byte[] Reserv { get; set; }
        /// <summary>
        /// Номер диаграммы
        /// </summary>
        public int Diagramm { get; set; }
        /// <summary>
        /// Идентификатор в формете 16-го числа
        /// </summary>
        public string IdHex => Id.ToString("X");
    }

    /// <summary>
    /// круг(эллипс)
    /// </summary>
    public class ElementCircle
    {
        /// <summary>
        ///  идентификатор круг
        /// </summary>
        public ushort Id { get; set; }
        /// <summary>
        ///размер блока для линии (в этом размере включены заголовки и сдвиги)(16) (0x10)
        /// </summary>
        public ushort BlockSize { get; set; }
        /// <summary>
        /// сдвиг по x
        /// </summary>
        public ushort X { get; set; }
        /// <summary>
        /// сдвиг по y
        /// </summary>
        public ushort Y { get; set; }
        /// <summary>
        /// резерв = 0x00
        /// </summary>
        public byte Reserv1 { get; set; }
        /// <summary>
        /// ширина линии
        /// </summary>
        public byte Width { get; set; }
        /// <summary>
        /// Положение в меню и цвет
        /// </summary>
        public ushort Reserv2 { get; set; }
        /// <summary>
        /// радиус
        /// </summary>
        public ushort Radius { get; set; }
        /// <summary>
        /// резерв = 0x0000
        /// </summary>
        public ushort Reserv3 { get; set; }
        /// <summary>
        /// Номер диаграммы
        /// </summary>
        public int Diagramm { get; set; }
        /// <summary>
        /// Идентификатор в формете 16-го числа
        /// </summary>
        public string IdHex => Id.ToString("X");
    }

    /// <summary>
    /// Text display block. Internal texts, external texts and lists all use id 0x0303 and are kept
    /// in one list.
    /// </summary>
    public class ElementText
    {
        /// <summary>
        ///  идентификатор текста
        /// </summary>
        public ushort Id { get; set; }
        /// <summary>
        ///размер блока для линии (в этом размере включены заголовки и сдвиги)(16) (0x10)
        /// </summary>
        public ushort BlockSize { get; set; }
        /// <summary>
        /// сдвиг по x
        /// </summary>
        public ushort X { get; set; }
        /// <summary>
        /// сдвиг по y
        /// </summary>
        public ushort Y { get; set; }
        /// <summary>
        /// количество символов +доп значений
        /// </summary>
        public ushort Count { get; set; }
        /// <summary>
        /// Положение в меню
        /// </summary>
        public ushort MenuResultPosition { get; set; }
        /// <summary>
        /// Положение в меню и цвет
        /// </summary>
        public ushort MenuResultPositionColor { get; set; }
        /// <summary>
        ///цвет текста 
        /// </summary>
        public ushort Color { get; set; }
        /// <summary>
        /// текст
        /// </summary>
        public string Text { get; set; }
        /// <summary>
        /// Номер диаграммы
        /// </summary>
        public int Diagramm { get; set; }
        /// <summary>
        /// Идентификатор в формете 16-го числа
        /// </summary>
        public string IdHex => Id.ToString("X");
    }

    /// <summary>
    /// Image display block, used for both buttons and pictures. Which kind it is, and its rotation,
    /// are carried in IsButtonAndRotation.
    /// </summary>
    public class ElementImage
    {
        /// <summary>
        ///  идентификатор облика
        /// </summary>
        public ushort Id { get; set; }
        /// <summary>
        ///размер блока для линии (в этом размере включены заголовки и сдвиги)(16) (0x10)
        /// </summary>
        public ushort BlockSize { get; set; }
        /// <summary>
        /// сдвиг по x
        /// </summary>
        public ushort X { get; set; }
        /// <summary>
        /// сдвиг по y
        /// </summary>
        public ushort Y { get; set; }
        /// <summary>
        /// признак кнопки и поворот
        /// </summary>
        public ushort IsButtonAndRotation { get; set; }
        /// <summary>
        /// адрес возвращаемого меню
        /// </summary>
        public ushort Address { get; set; }
        /// <summary>
        /// значение возвращаемого меню
        /// </summary>
        public ushort Value { get; set; }
        /// <summary>
        /// Положение в меню и цвет
        /// </summary>
        public ushort MenuResultPositionColor { get; set; }
        /// <summary>
        /// Номер диаграммы
        /// </summary>
        public int Diagramm { get; set; }
        /// <summary>
        /// Идентификатор в формете 16-го числа
        /// </summary>
        public string IdHex => Id.ToString("X");
    }

    #endregion

    #region Блок IDT_Блок1
    /// <summary>
    /// Text block of the binary screen file. All texts are joined into one string and padded to a
    /// 16-byte boundary.
    /// </summary>
    public class BlockIDT
    {
        /// <summary>
        ///  идентификатор блока
        /// </summary>
        public ushort Id { get; set; }
        /// <summary>
        ///размер блока
        /// </summary>
        public int BlockSize { get; set; }
        /// <summary>
        /// массив тектов в строку
        /// </summary>
        public string TextsInLine { get; set; }
        /// <summary>
        /// резерв = 0х00
        /// </summary>
        public byte[] Reserv { get; set; }
        /// <summary>
        /// Идентификатор в формете 16-го числа
        /// </summary>
        public string IdHex => Id.ToString("X");

        /// <summary>
        /// Блок идт
        /// </summary>
        /// <param name="binFile">файл</param>
        /// <param name="info">информация диаграммы</param>
        /// <param name="index">индекс</param>
        public BlockIDT GetValues(BinFileStruct binFile, DiagramInformation info, int index)
        {
            this.Id = 0x0303;
            // Pads the block to a multiple of 16 bytes. The 6 counts the header ahead of the text.
            // With TextBaseSymbolCount 20: 26 % 16 = 10, so reserv = 6 and BlockSize = 32. With
            // 10: 16 % 16 = 0, so reserv = 0 and BlockSize = 16. The size comes from
            // TextBaseSymbolCount, not from the length of the joined TextsInLine string.
            int reserv = ((6 + info.TextBaseSymbolCount) % 16 == 0) ? 0x0000 : (0x0010 - (6 + info.TextBaseSymbolCount) % 16);
            this.BlockSize = 6 + info.TextBaseSymbolCount + reserv;
            // The values are joined with no separator, in the order the dictionary enumerates
            // them.
            this.TextsInLine = string.Join("", info.ResultMenuFileAndDisplayIDT.Item1.Values);
            // These zero bytes fill the block up to the 16-byte boundary computed above.
            this.Reserv = new byte[reserv];
            return this;
        }
    }
    #endregion

    #region Блок IDE

    /// <summary>
    /// Блок IDE
    /// </summary>
    public class BlockIDE
    {
        /// <summary>
        ///  идентификатор блока
        /// </summary>
        public ushort Id { get; set; }
        /// <summary>
        /// размер блока
        /// </summary>
        public int BlockSize { get; set; }
        /// <summary>
        /// массив байт "Наименования внутренних меню"
        /// </summary>
        public byte[] Bytes { get; set; }
        /// <summary>
        /// Идентификатор в формете 16-го числа
        /// </summary>
        public string IdHex => Id.ToString("X");

        /// <summary>
        /// Получить значения
        /// </summary>
        /// <param name="id">идентификатор блока - 0x0300 - Основные диаграммы</param>
        /// <param name="bytes">байты</param>
        /// <returns></returns>
        public BlockIDE GetValues(ushort id, byte[] bytes)
        {
            // The result is the payload plus a 6-byte header: 2 bytes of block id, then 4 bytes of
            // total length. A 10-byte payload gives a 16-byte array. An empty payload still gives
            // a 6-byte block.
            byte[] dataNew = new byte[bytes.Length + 6];
            Array.Copy(bytes, 0, dataNew, 6, bytes.Length);

            // The id is written low byte first, then high byte. For 0x0300 the header starts 0x00,
            // 0x03.
            dataNew[0] = Common.LOBYTE(id);
            dataNew[1] = Common.HIBYTE(id);
            // Id is read back from the two header bytes, so it reflects what was actually written.
            this.Id = Common.TOWORD(dataNew[1], dataNew[0]);

            // BitConverter uses machine byte order, which is little-endian on the Windows platform
            // this targets. The stored length therefore follows the id in the same low-first
            // order. It counts the header too, so it always equals Bytes.Length.
            byte[] array = BitConverter.GetBytes(dataNew.Length);
            this.BlockSize = BitConverter.ToInt32(array, 0);
            for (int i = 0; i < 4; i++)
            {
                dataNew[2 + i] = array[i];
            }

            this.Bytes = dataNew;
            return this;
        }

    }

    #endregion
}
