/*
 * Supplies the fixed label sets for the v70 settings, such as group names, modes, and signal
 * choices for logic, relay, oscillograph and external-defence selectors. Every property builds a
 * new list or dictionary on each read, so a caller that edits its copy never changes what another
 * caller gets. The signal lists read the shared Version value each time. At 70.2 or above, they
 * overwrite the entries for Д9 through Д16 in place with numbered Резерв labels, so no count or
 * position changes. RelaySignals also turns list positions into ushort keys and then drops the
 * four setpoint-group entries, which leaves a gap in its keys.
 */
using System.Collections.Generic;
using System.Linq;

namespace SYREDOR.MR5.v70.Configuration
{
    /// <summary>
    /// Static, with no instance state: Version is the only value shared between the getters, and
    /// every other member rebuilds its result from literals on each access.
    /// </summary>
    public static class StringsConfig
    {
        /// <summary>
        /// Read by LogicSignals, VlsSignals, ExternalDefenceSignals, RelaySignals, OscDiscretsList
        /// and LsSignals on every get. It defaults to 0, so no renaming happens until it is set.
        /// The test is Version &gt;= 70.2, so 70.2 or 71 switches the labels while 70.1 does not.
        /// Set it before reading those lists: a list taken earlier keeps the labels it was built
        /// with.
        /// </summary>
        public static double Version { get; set; }
        /// <summary>
        /// Five entries: the four group labels at indexes 0–3, then "Все" at index 4. Groups is the
        /// same list without that last entry.
        /// </summary>
        public static List<string> CopyGroups => new List<string> { "Группа 1", "Группа 2", "Группа 3", "Группа 4", "Все" };
        public static List<string> Groups => new List<string> { "Группа 1", "Группа 2", "Группа 3", "Группа 4" };
        /// <summary>
        /// Two choices, index 0 and 1. Like every list here, a new instance is built per read, so
        /// adding or removing items on the result is local to the caller.
        /// </summary>
        public static List<string> Uca => new List<string> { "Измеренное", "Расчётное" };
        /// <summary>
        /// "MAX" comes first, then the three line voltages. Side reuses the three line voltages but
        /// puts "Un" last instead of "MAX" first.
        /// </summary>
        public static List<string> F => new List<string> { "MAX", "Uab", "Ubc", "Uca" };
        public static List<string> Side => new List<string> { "Uab", "Ubc", "Uca", "Un" };
        /// <summary>
        /// Two connection variants that differ only in the last term, Un against U0.
        /// </summary>
        public static List<string> TnType => new List<string> { "Ua;Ub;Uc;Uo = Un", "Ua;Ub;Uc;Uo = U0" };
        /// <summary>
        /// Five choices. The last, "Un", sits at index 4 after the four phase/line options.
        /// </summary>
        public static List<string> VoltageParameterU => new List<string> { "Одно фазное", "Все фазные", "Одно линейное", "Все линейные", "Un" };
        /// <summary>
        /// A single-entry list, while VoltageParameter2 below offers two. Kept as separate
        /// properties so each selector binds its own source.
        /// </summary>
        public static List<string> VoltageParameter1 => new List<string> { "U2" };
        public static List<string> VoltageParameter2 => new List<string> { "Un", "U0" };
        /// <summary>
        /// Layout: "Нет" at index 0, then an "Инв." entry and a plain entry for each source, Инв.
        /// on the odd index. For Дk that gives Дk Инв. at 2k−1 and Дk at 2k, so Д1 Инв. is 1 and
        /// Д16 is 32. Then come ЛС1–ЛС8 (33–48) and ВЛС1–ВЛС8 (49–64), 65 entries in all.
        /// </summary>
        public static List<string> LogicSignals
        {
            get
            {
                var result = new List<string>
                {
                    "Нет",
                    "Д1 Инв.", "Д1",
                    "Д2 Инв.", "Д2",
                    "Д3 Инв.", "Д3",
                    "Д4 Инв.", "Д4",
                    "Д5 Инв.", "Д5",
                    "Д6 Инв.", "Д6",
                    "Д7 Инв.", "Д7",
                    "Д8 Инв.", "Д8",
                    "Д9 Инв.", "Д9",
                    "Д10 Инв.", "Д10",
                    "Д11 Инв.", "Д11",
                    "Д12 Инв.", "Д12",
                    "Д13 Инв.", "Д13",
                    "Д14 Инв.", "Д14",
                    "Д15 Инв.", "Д15",
                    "Д16 Инв.", "Д16",
                    "ЛС1 Инв.", "ЛС1",
                    "ЛС2 Инв.", "ЛС2",
                    "ЛС3 Инв.", "ЛС3",
                    "ЛС4 Инв.", "ЛС4",
                    "ЛС5 Инв.", "ЛС5",
                    "ЛС6 Инв.", "ЛС6",
                    "ЛС7 Инв.", "ЛС7",
                    "ЛС8 Инв.", "ЛС8",
                    "ВЛС1 Инв.", "ВЛС1",
                    "ВЛС2 Инв.", "ВЛС2",
                    "ВЛС3 Инв.", "ВЛС3",
                    "ВЛС4 Инв.", "ВЛС4",
                    "ВЛС5 Инв.", "ВЛС5",
                    "ВЛС6 Инв.", "ВЛС6",
                    "ВЛС7 Инв.", "ВЛС7",
                    "ВЛС8 Инв.", "ВЛС8"
                };
                // Only from 70.2 up are the Д9–Д16 entries relabelled. Below that, the literal
                // list is returned untouched.
                if (Version >= 70.2)
                {
                    // Gives 17 here, and the next line gives 32. Both lookups need the labels
                    // spelled exactly as in the literal, since IndexOf compares whole strings.
                    var startIndex = result.IndexOf("Д9 Инв.");
                    var endIndex = result.IndexOf("Д16");
                    // Counter for the Резерв suffix. It starts at 1, so Д9 maps to Резерв1 and Д16
                    // to Резерв8.
                    var number = 1;
                    // Trace: startIndex takes 17, 19, …, 31 over eight passes, with number running
                    // 1 to 8. After the pass at 31 writes indexes 31 and 32, startIndex becomes
                    // 33, which exceeds 32 and ends the loop. Each pass writes a pair, so
                    // startIndex must land on an Инв. entry every time, which the alternating
                    // layout guarantees.
                    while (startIndex <= endIndex)
                    {
                        // Overwrites rather than inserts. The count stays 65 and every later
                        // entry, such as ЛС1 Инв. at 33, keeps its index.
                        result[startIndex] = $"Резерв{number} Инв.";
                        result[startIndex + 1] = $"Резерв{number}";
                        // Steps by two because each source occupies two slots, the Инв. form and
                        // the plain form.
                        startIndex += 2;
                        number++;
                    }
                }
                // The caller owns this list. Mutating it affects no later read, because the next
                // get rebuilds it.
                return result;
            }
        }
        /// <summary>
        /// Two current-transformer arrangements, with the full three-phase form at index 0.
        /// </summary>
        public static List<string> TtType => new List<string> { "Ia, Ib, Ic", "Ia, Ic" };
        /// <summary>
        /// Single labels with no "Нет" slot and no Инв. forms. The first sixteen are fixed signals,
        /// Д1–Д16 sit at 16–31 and ЛС1–ЛС8 at 32–39, followed by ИО/СРАБ pairs per stage, ВЗ 1–8
        /// and ССЛ1–ССЛ24. Some labels repeat ("Резерв" at 4 and 11) and some end in a space, so a
        /// text lookup returns the first exact match only.
        /// </summary>
        public static List<string> VlsSignals
        {
            get
            {
                var result = new List<string>
                {
                    "Откл. выкл.",
                    "Вкл. выкл. ",
                    "Неисправность",
                    "Рез. гр. уставок",
                    "Резерв",
                    "Сигнализация",
                    "Отключение",
                    "Земля",
                    "АВР Вкл.",
                    "АВР Откл.",
                    "АВР Блок.",
                    "Резерв",
                    "Работа ЛЗШ",
                    "Работа УРОВ",
                    "Вкл. по АПВ ",
                    "Ускорение",
                    "Д1",
                    "Д2",
                    "Д3",
                    "Д4",
                    "Д5",
                    "Д6",
                    "Д7",
                    "Д8",
                    "Д9",
                    "Д10",
                    "Д11",
                    "Д12",
                    "Д13",
                    "Д14",
                    "Д15",
                    "Д16",
                    "ЛС1",
                    "ЛС2",
                    "ЛС3",
                    "ЛС4",
                    "ЛС5",
                    "ЛС6",
                    "ЛС7",
                    "ЛС8",
                    "I> ИО",
                    "I> СРАБ",
                    "I>> ИО",
                    "I>> СРАБ",
                    "I>>> ИО",
                    "I>>> СРАБ",
                    "I>>>> ИО",
                    "I>>>> СРАБ",
                    "I2> ИО",
                    "I2> СРАБ",
                    "I2>> ИО",
                    "I2>> СРАБ",
                    "I0> ИО",
                    "I0> СРАБ",
                    "I0>> ИО",
                    "I0>> СРАБ",
                    "In> ИО",
                    "In> СРАБ",
                    "In>> ИО",
                    "In>> СРАБ",
                    "Ig> ИО",
                    "Ig> СРАБ",
                    "I1I2 ИО",
                    "I1I2 СРАБ",
                    "F> ИО",
                    "F> СРАБ",
                    "F>> ИО",
                    "F>> СРАБ",
                    "F< ИО",
                    "F< СРАБ",
                    "F<< ИО",
                    "F<< СРАБ",
                    "U> ИО",
                    "U> СРАБ",
                    "U>> ИО",
                    "U>> СРАБ",
                    "U< ИО",
                    "U< СРАБ",
                    "U<< ИО",
                    "U<< СРАБ",
                    "U2> ИО",
                    "U2> СРАБ",
                    "U2>> ИО",
                    "U2>> СРАБ",
                    "U0> ИО",
                    "U0> СРАБ",
                    "U0>> ИО",
                    "U0>> СРАБ",
                    "ВЗ 1",
                    "ВЗ 2",
                    "ВЗ 3",
                    "ВЗ 4",
                    "ВЗ 5",
                    "ВЗ 6",
                    "ВЗ 7",
                    "ВЗ 8",
                    "ССЛ1",
                    "ССЛ2",
                    "ССЛ3",
                    "ССЛ4",
                    "ССЛ5",
                    "ССЛ6",
                    "ССЛ7",
                    "ССЛ8",
                    "ССЛ9",
                    "ССЛ10",
                    "ССЛ11",
                    "ССЛ12",
                    "ССЛ13",
                    "ССЛ14",
                    "ССЛ15",
                    "ССЛ16",
                    "ССЛ17",
                    "ССЛ18",
                    "ССЛ19",
                    "ССЛ20",
                    "ССЛ21",
                    "ССЛ22",
                    "ССЛ23",
                    "ССЛ24"
                };
                // Same version gate as LogicSignals, but here each source has one slot, so the
                // loop steps by one.
                if (Version >= 70.2)
                {
                    // Resolves to 24, and "Д16" to 31. The two unnumbered "Резерв" entries at 4
                    // and 11 are untouched because only this range is rewritten.
                    var startIndex = result.IndexOf("Д9");
                    var endIndex = result.IndexOf("Д16");
                    var number = 1;
                    // Eight passes: indexes 24 to 31 become Резерв1 to Резерв8, and startIndex
                    // stops at 32. The count does not change.
                    while (startIndex <= endIndex)
                    {
                        result[startIndex] = $"Резерв{number}";
                        startIndex ++;
                        number++;
                    }
                }

                // The list keeps the same length with or without the rename, so positions map
                // identically in both modes.
                return result;
            }
        }
        /// <summary>
        /// The first 65 entries match LogicSignals exactly, with "Нет", then Инв./plain pairs for
        /// Д, ЛС and ВЛС. After them come Инв./plain pairs for each protection stage's ИО and СРАБ
        /// labels. Д9 Инв. and Д16 therefore sit at 17 and 32 here too.
        /// </summary>
        public static List<string> ExternalDefenceSignals
        {
            get
            {
                // Every entry after "Нет" comes in an Инв./plain pair. The rename loop below
                // depends on that pairing to write two slots per pass.
                var result = new List<string>
                {
                    "Нет",
                    "Д1 Инв.",
                    "Д1",
                    "Д2 Инв.",
                    "Д2",
                    "Д3 Инв.",
                    "Д3",
                    "Д4 Инв.",
                    "Д4",
                    "Д5 Инв.",
                    "Д5",
                    "Д6 Инв.",
                    "Д6",
                    "Д7 Инв.",
                    "Д7",
                    "Д8 Инв.",
                    "Д8",
                    "Д9 Инв.",
                    "Д9",
                    "Д10 Инв.",
                    "Д10",
                    "Д11 Инв.",
                    "Д11",
                    "Д12 Инв.",
                    "Д12",
                    "Д13 Инв.",
                    "Д13",
                    "Д14 Инв.",
                    "Д14",
                    "Д15 Инв.",
                    "Д15",
                    "Д16 Инв.",
                    "Д16",
                    "ЛС1 Инв.",
                    "ЛС1",
                    "ЛС2 Инв.",
                    "ЛС2",
                    "ЛС3 Инв.",
                    "ЛС3",
                    "ЛС4 Инв.",
                    "ЛС4",
                    "ЛС5 Инв.",
                    "ЛС5",
                    "ЛС6 Инв.",
                    "ЛС6",
                    "ЛС7 Инв.",
                    "ЛС7",
                    "ЛС8 Инв.",
                    "ЛС8",
                    "ВЛС1 Инв.",
                    "ВЛС1",
                    "ВЛС2 Инв.",
                    "ВЛС2",
                    "ВЛС3 Инв.",
                    "ВЛС3",
                    "ВЛС4 Инв.",
                    "ВЛС4",
                    "ВЛС5 Инв.",
                    "ВЛС5",
                    "ВЛС6 Инв.",
                    "ВЛС6",
                    "ВЛС7 Инв.",
                    "ВЛС7",
                    "ВЛС8 Инв.",
                    "ВЛС8",
                    "I> ИО Инв.",
                    "I> ИО",
                    "I> СРАБ Инв.",
                    "I> СРАБ",
                    "I>> ИО Инв.",
                    "I>> ИО",
                    "I>> СРАБ Инв.",
                    "I>> СРАБ",
                    "I>>> ИО Инв.",
                    "I>>> ИО",
                    "I>>> СРАБ Инв.",
                    "I>>> СРАБ",
                    "I>>>> ИО Инв.",
                    "I>>>> ИО",
                    "I>>>> СРАБ Инв.",
                    "I>>>> СРАБ",
                    "I2> ИО Инв.",
                    "I2> ИО",
                    "I2> СРАБ Инв.",
                    "I2> СРАБ",
                    "I2>> ИО Инв.",
                    "I2>> ИО",
                    "I2>> СРАБ Инв.",
                    "I2>> СРАБ",
                    "I0> ИО Инв.",
                    "I0> ИО",
                    "I0> СРАБ Инв.",
                    "I0> СРАБ",
                    "I0>> ИО Инв.",
                    "I0>> ИО",
                    "I0>> СРАБ Инв.",
                    "I0>> СРАБ",
                    "In> ИО Инв.",
                    "In> ИО",
                    "In> СРАБ Инв.",
                    "In> СРАБ",
                    "In>> ИО Инв.",
                    "In>> ИО",
                    "In>> СРАБ Инв.",
                    "In>> СРАБ",
                    "Ig> ИО Инв.",
                    "Ig> ИО",
                    "Ig> СРАБ Инв.",
                    "Ig> СРАБ",
                    "I1I2> ИО Инв.",
                    "I1I2> ИО",
                    "I1I2> СРАБ Инв.",
                    "I1I2> СРАБ",
                    "F> ИО Инв.",
                    "F> ИО",
                    "F> СРАБ Инв.",
                    "F> СРАБ",
                    "F>> ИО Инв.",
                    "F>> ИО",
                    "F>> СРАБ Инв.",
                    "F>> СРАБ",
                    "F< ИО Инв.",
                    "F< ИО",
                    "F< СРАБ Инв.",
                    "F< СРАБ",
                    "F<< ИО Инв.",
                    "F<< ИО",
                    "F<< СРАБ Инв.",
                    "F<< СРАБ",
                    "U> ИО Инв.",
                    "U> ИО",
                    "U> СРАБ Инв.",
                    "U> СРАБ",
                    "U>> ИО Инв.",
                    "U>> ИО",
                    "U>> СРАБ Инв.",
                    "U>> СРАБ",
                    "U< ИО Инв.",
                    "U< ИО",
                    "U< СРАБ Инв.",
                    "U< СРАБ",
                    "U<< ИО Инв.",
                    "U<< ИО",
                    "U<< СРАБ Инв.",
                    "U<< СРАБ",
                    "U2> ИО Инв.",
                    "U2> ИО",
                    "U2> СРАБ Инв.",
                    "U2> СРАБ",
                    "U2>> ИО Инв.",
                    "U2>> ИО",
                    "U2>> СРАБ Инв.",
                    "U2>> СРАБ",
                    "U0> ИО Инв.",
                    "U0> ИО",
                    "U0> СРАБ Инв.",
                    "U0> СРАБ",
                    "U0>> ИО Инв.",
                    "U0>> ИО",
                    "U0>> СРАБ Инв.",
                    "U0>> СРАБ"
                };
                // Identical transformation to LogicSignals: eight passes over indexes 17–32, pairs
                // renamed to "Резерв{n} Инв." and "Резерв{n}", and the list length preserved.
                if (Version >= 70.2)
                {
                    var startIndex = result.IndexOf("Д9 Инв.");
                    var endIndex = result.IndexOf("Д16");
                    var number = 1;
                    while (startIndex <= endIndex)
                    {
                        result[startIndex] = $"Резерв{number} Инв.";
                        result[startIndex + 1] = $"Резерв{number}";
                        startIndex += 2;
                        number++;
                    }
                }
                return result;
            }
        }
        /// <summary>
        /// An iterator: nothing is produced until the sequence is enumerated, and each enumeration
        /// restarts and yields "1" through "32" again. Callers that need a count or index access
        /// must materialize it first.
        /// </summary>
        public static IEnumerable<string> OscSize
        {
            get
            {
                // Runs from 1 to 32 inclusive, so the first size is "1" rather than "0", and 32
                // items are produced.
                for (var i = 1; i <= 32; i++)
                {
                    yield return i.ToString();
                }
            }
        }
        /// <summary>
        /// Enumerable.Range(1, 16) gives start 1 and count 16, so the strings run "1" to "16".
        /// ToList makes a fresh list on each read.
        /// </summary>
        public static List<string> KeyNumbers => Enumerable.Range(1, 16).Select(o => o.ToString()).ToList();
        /// <summary>
        /// Two choices. Index 0 is "Первой" and index 1 is the shortened "Посл.".
        /// </summary>
        public static List<string> OscFixation => new List<string> { "Первой", "Посл." };
        /// <summary>
        /// Zr and Cr both have "Разрешено" at index 1 but differ at index 0, so the same index
        /// means different text in each.
        /// </summary>
        public static List<string> Zr => new List<string> { "Запрещено", "Разрешено" };

        public static List<string> Cr => new List<string> { "Контроль", "Разрешено" };

        /// <summary>
        /// Three modes, with "Выведено" at index 0 as the first choice.
        /// </summary>
        public static List<string> OscModes => new List<string> { "Выведено", "Пуск по ИО", "Пуск по Защите" };

        /// <summary>
        /// Three choices with "Нет" first. DirectionBlock below has two and no "Нет" entry.
        /// </summary>
        public static List<string> Direction => new List<string> { "Нет", "От шин", "К шинам" };

        public static List<string> DirectionBlock => new List<string> { "Ненаправленная", "Блокировка" };

        public static List<string> FeatureLight => new List<string> { "Независимая", "Зависимая" };

        /// <summary>
        /// TokParameter and TokParameter2 are separate two-entry lists. Neither depends on Version.
        /// </summary>
        public static List<string> TokParameter => new List<string> { "Одна фаза", "Все фазы" };
        public static List<string> TokParameter2 => new List<string> { "Ток", "Мощность" };
        /// <summary>
        /// Builds a ushort→label map whose key is the entry's position in the full literal list.
        /// The four "Группа уст." entries are dropped afterwards, but the key numbering is kept, so
        /// keys jump from 6 to 11.
        /// </summary>
        public static Dictionary<ushort, string> RelaySignals
        {
            get
            {
                // Layout: 0 "Нет"; 1–6 are Инв./plain pairs for the first three signals; 7–10 are
                // the single "Группа уст. 1–4" entries; pairs resume at 11. Д1 Инв. lands at 33,
                // so Дk Инв. is 31+2k and Дk is 32+2k. That puts Д9 Инв. at 49 and Д16 at 64.
                var list = new List<string>
                {
                    "Нет",
                    "Откл. выкл. Инв.",
                    "Откл. выкл.",
                    "Вкл. выкл. Инв.",
                    "Вкл. выкл. ",
                    "Неисправность  Инв.",
                    "Неисправность",
                    "Группа уст. 1",
                    "Группа уст. 2",
                    "Группа уст. 3",
                    "Группа уст. 4",
                    "Сигнализация Инв.",
                    "Сигнализация",
                    "Отключение Инв",
                    "Отключение",
                    "Земля Инв",
                    "Земля",
                    "АВР Вкл. Инв.",
                    "АВР Вкл.",
                    "АВР Откл. Инв.",
                    "АВР Откл.",
                    "АВР Блок. Инв.",
                    "АВР Блок.",
                    "Резерв Инв.",
                    "Резерв",
                    "Работа ЛЗШ Инв.",
                    "Работа ЛЗШ",
                    "Работа УРОВ Инв.",
                    "Работа УРОВ",
                    "Вкл. по АПВ Инв.",
                    "Вкл. по АПВ ",
                    "Ускорение Инв.",
                    "Ускорение",
                    "Д1 Инв.",
                    "Д1",
                    "Д2 Инв.",
                    "Д2",
                    "Д3 Инв.",
                    "Д3",
                    "Д4 Инв.",
                    "Д4",
                    "Д5 Инв.",
                    "Д5",
                    "Д6 Инв.",
                    "Д6",
                    "Д7 Инв.",
                    "Д7",
                    "Д8 Инв.",
                    "Д8",
                    "Д9 Инв.",
                    "Д9",
                    "Д10 Инв.",
                    "Д10",
                    "Д11 Инв.",
                    "Д11",
                    "Д12 Инв.",
                    "Д12",
                    "Д13 Инв.",
                    "Д13",
                    "Д14 Инв.",
                    "Д14",
                    "Д15 Инв.",
                    "Д15",
                    "Д16 Инв.",
                    "Д16",
                    "ЛС1 Инв.",
                    "ЛС1",
                    "ЛС2 Инв.",
                    "ЛС2",
                    "ЛС3 Инв.",
                    "ЛС3",
                    "ЛС4 Инв.",
                    "ЛС4",
                    "ЛС5 Инв.",
                    "ЛС5",
                    "ЛС6 Инв.",
                    "ЛС6",
                    "ЛС7 Инв.",
                    "ЛС7",
                    "ЛС8 Инв.",
                    "ЛС8",
                    "ВЛС1 Инв.",
                    "ВЛС1",
                    "ВЛС2 Инв.",
                    "ВЛС2",
                    "ВЛС3 Инв.",
                    "ВЛС3",
                    "ВЛС4 Инв.",
                    "ВЛС4",
                    "ВЛС5 Инв.",
                    "ВЛС5",
                    "ВЛС6 Инв.",
                    "ВЛС6",
                    "ВЛС7 Инв.",
                    "ВЛС7",
                    "ВЛС8 Инв.",
                    "ВЛС8",
                    "I> ИО Инв.",
                    "I> ИО",
                    "I> СРАБ Инв.",
                    "I> СРАБ",
                    "I>> ИО Инв.",
                    "I>> ИО",
                    "I>> СРАБ Инв.",
                    "I>> СРАБ",
                    "I>>> ИО Инв.",
                    "I>>> ИО",
                    "I>>> СРАБ Инв.",
                    "I>>> СРАБ",
                    "I>>>> ИО Инв.",
                    "I>>>> ИО",
                    "I>>>> СРАБ Инв.",
                    "I>>>> СРАБ",
                    "I2> ИО Инв.",
                    "I2> ИО",
                    "I2> СРАБ Инв.",
                    "I2> СРАБ",
                    "I2>> ИО Инв.",
                    "I2>> ИО",
                    "I2>> СРАБ Инв.",
                    "I2>> СРАБ",
                    "I0> ИО Инв.",
                    "I0> ИО",
                    "I0> СРАБ Инв.",
                    "I0> СРАБ",
                    "I0>> ИО Инв.",
                    "I0>> ИО",
                    "I0>> СРАБ Инв.",
                    "I0>> СРАБ",
                    "In> ИО Инв.",
                    "In> ИО",
                    "In> СРАБ Инв.",
                    "In> СРАБ",
                    "In>> ИО Инв.",
                    "In>> ИО",
                    "In>> СРАБ Инв.",
                    "In>> СРАБ",
                    "Ig> ИО Инв.",
                    "Ig> ИО",
                    "Ig> СРАБ Инв.",
                    "Ig> СРАБ",
                    "I1I2> ИО Инв.",
                    "I1I2> ИО",
                    "I1I2> СРАБ Инв.",
                    "I1I2> СРАБ",
                    "F> ИО Инв.",
                    "F> ИО",
                    "F> СРАБ Инв.",
                    "F> СРАБ",
                    "F>> ИО Инв.",
                    "F>> ИО",
                    "F>> СРАБ Инв.",
                    "F>> СРАБ",
                    "F< ИО Инв.",
                    "F< ИО",
                    "F< СРАБ Инв.",
                    "F< СРАБ",
                    "F<< ИО Инв.",
                    "F<< ИО",
                    "F<< СРАБ Инв.",
                    "F<< СРАБ",
                    "U> ИО Инв.",
                    "U> ИО",
                    "U> СРАБ Инв.",
                    "U> СРАБ",
                    "U>> ИО Инв.",
                    "U>> ИО",
                    "U>> СРАБ Инв.",
                    "U>> СРАБ",
                    "U< ИО Инв.",
                    "U< ИО",
                    "U< СРАБ Инв.",
                    "U< СРАБ",
                    "U<< ИО Инв.",
                    "U<< ИО",
                    "U<< СРАБ Инв.",
                    "U<< СРАБ",
                    "U2> ИО Инв.",
                    "U2> ИО",
                    "U2> СРАБ Инв.",
                    "U2> СРАБ",
                    "U2>> ИО Инв.",
                    "U2>> ИО",
                    "U2>> СРАБ Инв.",
                    "U2>> СРАБ",
                    "U0> ИО Инв.",
                    "U0> ИО",
                    "U0> СРАБ Инв.",
                    "U0> СРАБ",
                    "U0>> ИО Инв.",
                    "U0>> ИО",
                    "U0>> СРАБ Инв.",
                    "U0>> СРАБ",
                    "ВЗ 1 СРАБ Инв.",
                    "ВЗ 1 СРАБ",
                    "ВЗ 2 СРАБ Инв.",
                    "ВЗ 2 СРАБ",
                    "ВЗ 3 СРАБ Инв.",
                    "ВЗ 3 СРАБ",
                    "ВЗ 4 СРАБ Инв.",
                    "ВЗ 4 СРАБ",
                    "ВЗ 5 СРАБ Инв.",
                    "ВЗ 5 СРАБ",
                    "ВЗ 6 СРАБ Инв.",
                    "ВЗ 6 СРАБ",
                    "ВЗ 7 СРАБ Инв.",
                    "ВЗ 7 СРАБ",
                    "ВЗ 8 СРАБ Инв.",
                    "ВЗ 8 СРАБ",
                    "ССЛ1 Инв.",
                    "ССЛ1",
                    "ССЛ2 Инв.",
                    "ССЛ2",
                    "ССЛ3 Инв.",
                    "ССЛ3",
                    "ССЛ4 Инв.",
                    "ССЛ4",
                    "ССЛ5 Инв.",
                    "ССЛ5",
                    "ССЛ6 Инв.",
                    "ССЛ6",
                    "ССЛ7 Инв.",
                    "ССЛ7",
                    "ССЛ8 Инв.",
                    "ССЛ8",
                    "ССЛ9 Инв.",
                    "ССЛ9",
                    "ССЛ10 Инв.",
                    "ССЛ10",
                    "ССЛ11 Инв.",
                    "ССЛ11",
                    "ССЛ12 Инв.",
                    "ССЛ12",
                    "ССЛ13 Инв.",
                    "ССЛ13",
                    "ССЛ14 Инв.",
                    "ССЛ14",
                    "ССЛ15 Инв.",
                    "ССЛ15",
                    "ССЛ16 Инв.",
                    "ССЛ16",
                    "ССЛ17 Инв.",
                    "ССЛ17",
                    "ССЛ18 Инв.",
                    "ССЛ18",
                    "ССЛ19 Инв.",
                    "ССЛ19",
                    "ССЛ20 Инв.",
                    "ССЛ20",
                    "ССЛ21 Инв.",
                    "ССЛ21",
                    "ССЛ22 Инв.",
                    "ССЛ22",
                    "ССЛ23 Инв.",
                    "ССЛ23",
                    "ССЛ24 Инв.",
                    "ССЛ24",
                    "U> Возврат Инв.",
                    "U> Возврат ",
                    "U>> Возврат Инв.",
                    "U>> Возврат ",
                    "U< Возврат Инв.",
                    "U< Возврат ",
                    "U<< Возврат Инв.",
                    "U<< Возврат ",
                    "U2> Возврат Инв.",
                    "U2> Возврат ",
                    "U2>> Возврат Инв.",
                    "U2>> Возврат ",
                    "U0> Возврат Инв.",
                    "U0> Возврат ",
                    "U0>> Возврат Инв.",
                    "U0>> Возврат ",
                    "F> Возврат Инв.",
                    "F> Возврат ",
                    "F>> Возврат Инв.",
                    "F>> Возврат ",
                    "F< Возврат Инв.",
                    "F< Возврат ",
                    "F<< Возврат Инв.",
                    "F<< Возврат ",
                };
                // Same paired rename as LogicSignals, shifted to indexes 49–64: eight passes, "Д9
                // Инв."/"Д9" become "Резерв1 Инв."/"Резерв1", and so on through Резерв8. It runs
                // before the keys are assigned, so renamed entries keep their positional keys.
                if (Version >= 70.2)
                {
                    var startIndex = list.IndexOf("Д9 Инв.");
                    var endIndex = list.IndexOf("Д16");
                    var number = 1;
                    while (startIndex <= endIndex)
                    {
                        list[startIndex] = $"Резерв{number} Инв.";
                        list[startIndex + 1] = $"Резерв{number}";
                        startIndex += 2;
                        number++;
                    }
                }
                // Keyed by position. Each index is added once, so Add never meets a duplicate key.
                var dict = new SortedDictionary<ushort, string>();
                // ushort counter compared with the int Count. The literal list is far below 65,535
                // entries, so the counter cannot wrap.
                for (ushort i = 0; i < list.Count; i++)
                {
                    dict.Add(i, list[i]);
                }
                // Finds key 7, the first setpoint-group entry. First throws
                // InvalidOperationException if no value equals this text exactly, so the literal
                // must keep that spelling.
                var key = dict.First(r => r.Value == "Группа уст. 1").Key;
                // Removes keys 7, 8, 9 and 10: key + 4 is evaluated as int 11, while i stays a
                // ushort. Later keys are not shifted down, so key 11 still means "Сигнализация
                // Инв.", not the eighth remaining entry.
                for (var i = key; i < key + 4; i++)
                {
                    dict.Remove(i);
                }
                // Copies the remaining pairs into a plain Dictionary. The keys came from distinct
                // indexes, so ToDictionary cannot hit a duplicate key.
                return dict.ToDictionary(r => r.Key, r => r.Value);
            }
        }
        /// <summary>
        /// Single labels. The first sixteen fixed signals already include "Резерв1" at 4 and
        /// "Резерв2" at 11. Д1–Д16 sit at 16–31, ЛС at 32–39 and ВЛС at 40–47, followed by ИО/СРАБ
        /// per stage, ВЗ, ССЛ and twelve "Возврат" entries.
        /// </summary>
        public static List<string> OscDiscretsList
        {
            get
            {
                var result = new List<string>
                {
                    "Откл. выкл.",
                    "Вкл. выкл.",
                    "Неисправность",
                    "Гр. уставок рез.",
                    "Резерв1",
                    "Сигнализация",
                    "Отключение",
                    "Земля",
                    "АВР Вкл.",
                    "АВР Откл.",
                    "АВР Блок.",
                    "Резерв2",
                    "Работа ЛЗШ",
                    "Работа УРОВ",
                    "Вкл. по АПВ ",
                    "Ускорение",
                    "Д1",
                    "Д2",
                    "Д3",
                    "Д4",
                    "Д5",
                    "Д6",
                    "Д7",
                    "Д8",
                    "Д9",
                    "Д10",
                    "Д11",
                    "Д12",
                    "Д13",
                    "Д14",
                    "Д15",
                    "Д16",
                    "ЛС1",
                    "ЛС2",
                    "ЛС3",
                    "ЛС4",
                    "ЛС5",
                    "ЛС6",
                    "ЛС7",
                    "ЛС8",
                    "ВЛС1",
                    "ВЛС2",
                    "ВЛС3",
                    "ВЛС4",
                    "ВЛС5",
                    "ВЛС6",
                    "ВЛС7",
                    "ВЛС8",
                    "I> ИО",
                    "I> СРАБ",
                    "I>> ИО",
                    "I>> СРАБ",
                    "I>>> ИО",
                    "I>>> СРАБ",
                    "I>>>> ИО",
                    "I>>>> СРАБ",
                    "I2> ИО",
                    "I2> СРАБ",
                    "I2>> ИО",
                    "I2>> СРАБ",
                    "I0> ИО",
                    "I0> СРАБ",
                    "I0>> ИО",
                    "I0>> СРАБ",
                    "In> ИО",
                    "In> СРАБ",
                    "In>> ИО",
                    "In>> СРАБ",
                    "Ig> ИО",
                    "Ig> СРАБ",
                    "I1I2> ИО",
                    "I1I2> СРАБ",
                    "F> ИО",
                    "F> СРАБ",
                    "F>> ИО",
                    "F>> СРАБ",
                    "F< ИО",
                    "F< СРАБ",
                    "F<< ИО",
                    "F<< СРАБ",
                    "U> ИО",
                    "U> СРАБ",
                    "U>> ИО",
                    "U>> СРАБ",
                    "U< ИО",
                    "U< СРАБ",
                    "U<< ИО",
                    "U<< СРАБ",
                    "U2> ИО",
                    "U2> СРАБ",
                    "U2>> ИО",
                    "U2>> СРАБ",
                    "U0> ИО",
                    "U0> СРАБ",
                    "U0>> ИО",
                    "U0>> СРАБ",
                    "ВЗ 1 СРАБ",
                    "ВЗ 2 СРАБ",
                    "ВЗ 3 СРАБ",
                    "ВЗ 4 СРАБ",
                    "ВЗ 5 СРАБ",
                    "ВЗ 6 СРАБ",
                    "ВЗ 7 СРАБ",
                    "ВЗ 8 СРАБ",
                    "ССЛ1",
                    "ССЛ2",
                    "ССЛ3",
                    "ССЛ4",
                    "ССЛ5",
                    "ССЛ6",
                    "ССЛ7",
                    "ССЛ8",
                    "ССЛ9",
                    "ССЛ10",
                    "ССЛ11",
                    "ССЛ12",
                    "ССЛ13",
                    "ССЛ14",
                    "ССЛ15",
                    "ССЛ16",
                    "ССЛ17",
                    "ССЛ18",
                    "ССЛ19",
                    "ССЛ20",
                    "ССЛ21",
                    "ССЛ22",
                    "ССЛ23",
                    "ССЛ24",
                    "U> Возврат",
                    "U>> Возврат",
                    "U< Возврат",
                    "U<< Возврат",
                    "U2> Возврат",
                    "U2>> Возврат",
                    "U0> Возврат",
                    "U0>> Возврат",
                    "F> Возврат",
                    "F>> Возврат",
                    "F< Возврат",
                    "F<< Возврат"
                };
                // Version gate as elsewhere, stepping by one because each source has a single
                // slot.
                if (Version >= 70.2)
                {
                    // Resolves to 24, and "Д16" to 31. After the rename, "Резерв1" appears at 4
                    // and 24 and "Резерв2" at 11 and 25, so IndexOf on either label returns the
                    // earlier position.
                    var startIndex = result.IndexOf("Д9");
                    var endIndex = result.IndexOf("Д16");
                    var number = 1;
                    while (startIndex <= endIndex)
                    {
                        result[startIndex] = $"Резерв{number}";
                        startIndex++;
                        number++;
                    }
                }

                // The length is unchanged by the rename, so an oscillogram channel index maps to
                // the same position in either mode.
                return result;
            }
        }

        /// <summary>
        /// Two relay behaviours, with index 0 "Повторитель".
        /// </summary>
        public static List<string> ReleyType => new List<string> { "Повторитель", "Блинкер" };

        /// <summary>
        /// Produces "1" through "8": the loop runs i = 0–7 and adds i + 1.
        /// </summary>
        public static List<string> IndicatorNames
        {
            get
            {
                var result = new List<string>();
                for (int i = 0; i < 8; i++)
                {
                    result.Add((i + 1).ToString());
                }
                return result;
            }
        }

        /// <summary>
        /// Three choices, with "Выведено" at index 0 like the other mode lists.
        /// </summary>
        public static List<string> Lzs => new List<string> { "Выведено", "Схема 1", "Схема 2" };

        /// <summary>
        /// Two named groups. SetpointsNames below offers six, so the two lists do not share length
        /// or text.
        /// </summary>
        public static List<string> SetpointsNamesV1 => new List<string> { "Основная", "Резервная" };
        public static List<string> SetpointsNames => new List<string> { "Группа 1", "Группа 2", "Группа 3", "Группа 4", "Группа 5", "Группа 6" };

        /// <summary>
        /// Four modes. "Выведено" is index 0 and "Отключение" is index 3.
        /// </summary>
        public static List<string> Modes => new List<string> { "Выведено", "Введено", "Сигнализация", "Отключение" };

        /// <summary>
        /// Two extra current-defence names, kept apart from the four-stage CurrentDefensesNames
        /// list.
        /// </summary>
        public static List<string> AddCurrentDefensesNames => new List<string>
        {
            "Iг", "I2/I1"
        };

        public static List<string> CurrentDefensesNames => new List<string>
        {
            "I>", "I>>", "I>>>", "I>>>>"
        };

        /// <summary>
        /// Six names in three pairs, with one and two stages per quantity.
        /// </summary>
        public static List<string> OtherCurrentDefensesNames => new List<string>
        {
            "I2>", "I2>>", "I0>", "I0>>", "In>", "In>>"
        };

        public static List<string> FrequencyDefensesNames => new List<string>
        {
            "F>", "F>>", "F<", "F<<"
        };

        /// <summary>
        /// Uses "Uo" where the signal lists use "U0", so matching names between this list and those
        /// lists by text finds nothing for the zero-sequence stages.
        /// </summary>
        public static List<string> VoltageDefensesNames => new List<string>
        {
            "U>", "U>>", "U<", "U<<", "U2>", "U2>>", "Uo>", "Uo>>"
        };

        /// <summary>
        /// Produces "ВЗ-1" to "ВЗ-8" with a hyphen, while the signal lists spell these "ВЗ 1" with
        /// a space. Text from the two sources is not interchangeable.
        /// </summary>
        public static List<string> ExternalDefensesNames
        {
            get
            {
                var result = new List<string>();
                for (int i = 0; i < 8; i++)
                {
                    result.Add($"ВЗ-{i + 1}");
                }
                return result;
            }
        }

        /// <summary>
        /// Keys 0 through 7, each mapped to one fault label. A new dictionary is built on every
        /// read, so callers may modify it freely.
        /// </summary>
        public static Dictionary<ushort, string> FaultsV2 => new Dictionary<ushort, string>
        {
            {0, "Аппаратной (неиспр. 1)"},
            {1, "СПЛ-логики (неиспр. 2)"},
            {2, "Программной (неиспр. 3)"},
            {3, "Резерв (неиспр. 4)"},
            {4, "Выключателя (неиспр. 5)"},
            {5, "Резерв (неисправность 6)"},
            {6, "Напряжения (неиспр. 7)"},
            {7, "Частоты (неиспр. 8)"},
        };

        /// <summary>
        /// Five choices, with "Нет" at index 0 and the repeat counts 1–4 at indexes 1–4.
        /// </summary>
        public static List<string> ApvModes => new List<string>
            {"Нет", "1КРАТ", "2КРАТ", "3КРАТ", "4КРАТ"};

        /// <summary>
        /// Three states. Index 0 is "Нет" and index 2 is "Инверс".
        /// </summary>
        public static List<string> LsState => new List<string>
        {"Нет", "Да", "Инверс"};
        /// <summary>
        /// Д1–Д16 at indexes 0–15, so Д9 is at 8 and Д16 at 15.
        /// </summary>
        public static List<string> LsSignals
        {
            get
            {
                var result = new List<string>
                {
                    "Д1",
                    "Д2",
                    "Д3",
                    "Д4",
                    "Д5",
                    "Д6",
                    "Д7",
                    "Д8",
                    "Д9",
                    "Д10",
                    "Д11",
                    "Д12",
                    "Д13",
                    "Д14",
                    "Д15",
                    "Д16"
                };
            if (Version >= 70.2)
            {
                // Resolves to 8, and "Д16" to 15. Eight single-step passes rename them to
                // Резерв1–Резерв8, and startIndex stops at 16.
                var startIndex = result.IndexOf("Д9");
                var endIndex = result.IndexOf("Д16");
                var number = 1;
                while (startIndex <= endIndex)
                {
                    result[startIndex] = $"Резерв{number}";
                    startIndex ++;
                    number++;
                }
            }

                return result;
            }
        }

        /// <summary>
        /// Three current-setting choices, with "In" at index 0.
        /// </summary>
        public static List<string> CurrentSettings => new List<string> { "In", "Iем", "Iак" };

        /// <summary>
        /// Produces "1" through "16", the same content as KeyNumbers but built with a loop. Each
        /// read returns a new list.
        /// </summary>
        public static List<string> RelayNames
        {
            get
            {
                var result = new List<string>();
                for (int i = 1; i <= 16; i++)
                {
                    result.Add(i.ToString());
                }
                return result;
            }
        }
    }
}
