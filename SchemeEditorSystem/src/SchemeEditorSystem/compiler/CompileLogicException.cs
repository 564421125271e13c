using System;
using System.Collections.Generic;
using System.Linq;

namespace SchemeEditorSystem.compiler
{
    /// <summary>
    /// Схему нельзя компилировать: анализ нашёл ошибки (флаги) на листе panelName.
    /// </summary>
    [Serializable]
    public class CompileLogicException : Exception
    {
        private static readonly Dictionary<LogicErrorFlag, string> Texts = new Dictionary<LogicErrorFlag, string>
        {
            { LogicErrorFlag.NO_CONNECTION, "элемент ни с чем не соединён" },
            { LogicErrorFlag.NO_INPUT, "у линии нет источника" },
            { LogicErrorFlag.NO_OUTPUT, "линия никуда не подключена" },
            { LogicErrorFlag.NO_IN_OUT, "линия не подключена ни к одному выводу" },
            { LogicErrorFlag.LOTS_OF_INPUTS, "у линии несколько источников" },
            { LogicErrorFlag.POINT_IS_NOT_CONNECTED, "конец линии не подключён" },
            { LogicErrorFlag.PIN_IS_NOT_CONNECTED, "вывод элемента не подключён" },
            { LogicErrorFlag.PIN_INTO_PIN, "выводы элементов наложены друг на друга" }
        };

        public LogicErrorFlag Flags { get; }
        public string PanelName { get; }

        public CompileLogicException(LogicErrorFlag flags, string panelName)
            : base("Ошибка в схеме " + panelName + ": " + string.Join("; ", Texts.Where(t => (flags & t.Key) != 0).Select(t => t.Value)))
        {
            Flags = flags;
            PanelName = panelName;
        }
    }
}
