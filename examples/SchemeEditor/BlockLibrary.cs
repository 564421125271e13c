using System.Collections.Generic;
using SchemeEditorSystem.descriptors;

namespace SchemeEditorExample
{
    /// <summary>
    /// The blocks a host offers for dragging onto a sheet: one description per block type the
    /// compilers know, with the groups, property dialogs and default properties they expect.
    /// </summary>
    internal static class BlockLibrary
    {
        private const string Simple = "Простая логика";
        private const string Extended = "Расширенная логика";
        private const string InOut = "Разъёмы";

        public static List<BlockDesc> Create()
        {
            return new List<BlockDesc>
            {
                Gate("&", "И", Simple, "MultInp2Out", 2),
                Gate("|", "ИЛИ", Simple, "MultInp2Out", 2),
                Gate("^", "Исключающее ИЛИ", Simple, "MultInp2Out", 2),
                Gate("~", "НЕ", Simple, "Fixed", 1),
                Connector("in", "Вход", "InOutElements", PinOrientation.PO_RIGHT, ("baseNum", "0"), ("inOutType", "0"), ("inOutName", "Вх0.0")),
                Connector("out", "Выход", "InOutElements", PinOrientation.PO_LEFT, ("inOutType", "0"), ("inOutName", "Вых0")),
                Connector("journal", "Запись в системный журнал", "InOutElements", PinOrientation.PO_LEFT, ("inOutType", "0"), ("inOutName", "ЖС1")),
                Connector("journalA", "Запись в журнал аварий", "InOutElements", PinOrientation.PO_LEFT, ("inOutType", "0"), ("inOutName", "ЖА1")),
                Connector("in16", "Вход 16-разрядный", "InOut16Elements", PinOrientation.PO_RIGHT, ("baseNum", "0"), ("inOutType", "0"), ("inOutName", "Вх16.0")),
                Connector("out16", "Выход 16-разрядный", "InOut16Elements", PinOrientation.PO_LEFT, ("inOutType", "0"), ("inOutName", "Вых16.0")),
                Gate("T", "Таймер", Extended, "TimeInverseInOut", 1, ("timerType", "0"), ("time", "0")),
                Named("RST", "RS триггер", "Fixed", new[] { "S", "R" }, new[] { "Q" }),
                Named("SRT", "SR триггер", "Fixed", new[] { "S", "R" }, new[] { "Q" }),
                Named("MS", "Мультиплексор", "MS", new[] { "", "", "Y" }, new[] { "" }),
                Gate(">", "Больше", Extended, "MoreLes", 2, ("shiftR", "0"), ("ustavkaVozvr", "0")),
                Gate("<", "Меньше", Extended, "MoreLes", 2, ("shiftR", "0"), ("ustavkaVozvr", "0")),
                Gate("MUL", "Умножение", Extended, "MulDiv", 2, ("shiftR", "0")),
                Gate("DIV", "Деление", Extended, "Fixed", 2),
                Gate("max", "Максимум", Extended, "MultInp2Out", 2),
                Gate("min", "Минимум", Extended, "MultInp2Out", 2),
                Gate("+", "Сложение", Extended, "MultInp2Out", 2),
                Gate("-", "Вычитание", Extended, "MultInp2Out", 2),
                Named("MS16", "Мультиплексор 16-разрядный", "MS16", new[] { "", "", "Y" }, new[] { "" }, ("count", "2"), ("mask", "1"), ("addr", "0")),
                Named("D", "Дешифратор", "D", new[] { "" }, new[] { "", "" }, ("count", "2"), ("mask", "1"), ("addr", "0")),
                Text()
            };
        }

        private static BlockDesc Desc(string type, string description, string group, string propType, (string, string)[] props)
        {
            var desc = new BlockDesc { TypeElem = type, description = description, name = description, group = group, propType = propType };
            foreach (var (key, value) in props) desc.userData[key] = value;
            return desc;
        }

        private static BlockDesc Gate(string type, string description, string group, string propType, int inputs, params (string, string)[] props)
        {
            var desc = Desc(type, description, group, propType, props);
            for (int i = 1; i <= inputs; i++) desc.AddPin("", PinType.PT_DIRECT, PinOrientation.PO_LEFT, i);
            desc.AddPin("", PinType.PT_DIRECT, PinOrientation.PO_RIGHT, 1);
            return desc;
        }

        private static BlockDesc Named(string type, string description, string propType, string[] inputs, string[] outputs, params (string, string)[] props)
        {
            var desc = Desc(type, description, Extended, propType, props);
            for (int i = 0; i < inputs.Length; i++) desc.AddPin(inputs[i], PinType.PT_DIRECT, PinOrientation.PO_LEFT, i + 1);
            for (int i = 0; i < outputs.Length; i++) desc.AddPin(outputs[i], PinType.PT_DIRECT, PinOrientation.PO_RIGHT, i + 1);
            return desc;
        }

        private static BlockDesc Connector(string type, string description, string propType, PinOrientation side, params (string, string)[] props)
        {
            var desc = Desc(type, description, InOut, propType, props);
            desc.AddPin("", PinType.PT_DIRECT, side, 1);
            return desc;
        }

        private static BlockDesc Text()
        {
            return Desc("Text", "Надпись", Simple, "TextBlock", new[] { ("text", "Надпись") });
        }
    }
}
