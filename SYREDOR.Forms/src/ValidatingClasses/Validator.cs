using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Unicon.Common.Connection;

namespace SYREDOR.Forms.ValidatingClasses
{
    /// <summary>
    /// Общие функции валидации: перевод слова в строку списка и обратно, показ неверного контрола.
    /// </summary>
    public static class Validator
    {
        /// <summary>
        /// Значение, не входящее ни в один список: валидаторы считают его неверным выбором.
        /// </summary>
        private const string ERROR_VALUE = "XXXXX";

        /// <summary>
        /// Показывать диагностические сообщения валидаторов.
        /// </summary>
        public static bool DEBUG = false;

        /// <summary>
        /// Строка списка по индексу, записанному в битах bits слова (без битов - всё слово).
        /// </summary>
        public static string Get(ushort word, List<string> list, params int[] bits)
        {
            int index = GetIndex(word, bits);
            return index < list.Count ? list[index] : ERROR_VALUE;
        }

        /// <summary>
        /// То же, что Get, но значение в битах считается с единицы.
        /// </summary>
        public static string GetSinceOne(ushort word, List<string> list, params int[] bits)
        {
            int index = GetIndex(word, bits) - 1;
            return index >= 0 && index < list.Count ? list[index] : ERROR_VALUE;
        }

        /// <summary>
        /// Индекс строки в списке как слово.
        /// </summary>
        public static ushort Set(string value, List<string> list)
        {
            return Set(value, list, 0);
        }

        /// <summary>
        /// Записывает индекс строки в биты bits слова word, остальные биты сохраняются.
        /// Без битов индекс записывается во всё слово. Строка не из списка слово не меняет.
        /// </summary>
        public static ushort Set(string value, List<string> list, ushort word, params int[] bits)
        {
            int index = list.IndexOf(value);
            if (index < 0)
            {
                return word;
            }
            if (bits.Length == 0)
            {
                return (ushort)index;
            }
            for (int i = 0; i < bits.Length; i++)
            {
                word = word.SetBit(bits[i], ((index >> i) & 1) == 1);
            }
            return word;
        }

        private static int GetIndex(ushort word, int[] bits)
        {
            if (bits.Length == 0)
            {
                return word;
            }
            int index = 0;
            for (int i = 0; i < bits.Length; i++)
            {
                if (word.GetBit(bits[i]))
                {
                    index |= 1 << i;
                }
            }
            return index;
        }

        /// <summary>
        /// Делает видимым контрол с ошибкой: выбирает все вкладки над ним и ставит на него фокус.
        /// </summary>
        public static void ShowControl(Control control)
        {
            Control child = control;
            Control parent = control.Parent;
            while (parent != null)
            {
                if (parent is TabControl tabControl && child is TabPage tabPage)
                {
                    tabControl.SelectedTab = tabPage;
                }
                child = parent;
                parent = parent.Parent;
            }
            control.Focus();
        }

        /// <summary>
        /// Разрешает или запрещает редактирование ячейки; запрещённая ячейка серая.
        /// </summary>
        public static void CellEnabled(DataGridViewCell cell, bool enabled)
        {
            cell.ReadOnly = !enabled;
            cell.Style.BackColor = enabled ? Color.White : SystemColors.Control;
            cell.Style.ForeColor = enabled ? SystemColors.ControlText : SystemColors.GrayText;
        }
    }
}
