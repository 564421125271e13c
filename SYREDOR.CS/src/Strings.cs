/*
 * Supplies the fixed lists of display strings for configuration choices, such as baud rates,
 * signs, input and output modes and channel numbers. Every getter builds a new list on each call,
 * so callers may change what they receive without affecting later reads. Version_6_84 and
 * Version_8_1 are read at call time and change the contents of ReleType and Speed, so they must be
 * set before those lists are fetched.
 */
using System.Collections.Generic;

namespace SYREDOR.CS
{
    public class Strings
    {
        /// <summary>
        /// When true, ReleType returns a fourth entry after its three base entries.
        /// </summary>
        public static bool Version_6_84
        {
            get;
            set;
        }

        /// <summary>
        /// When true, Speed returns only the six rates from 9600 to 115200.
        /// </summary>
        public static bool Version_8_1
        {
            get;
            set;
        }

        public static List<string> Speed
        {
            get
            {
                // Rates are kept as strings, so callers must parse them to get numbers; with the
                // flag off the list runs from "300" to "576000", fourteen entries in all.
                return Version_8_1
                    ? (new List<string>() { "9600", "14400", "19200", "38400", "57600", "115200" })
                    : (new List<string>()
                        {
                            "300",
                            "600",
                            "1200",
                            "2400",
                            "4800",
                            "9600",
                            "14400",
                            "19200",
                            "38400",
                            "57600",
                            "115200",
                            "192000",
                            "288000",
                            "576000"
                        });
            }
        }

        public static List<string> Sign
        {
            // "-" is at index 0 and "+" is at index 1.
            get { return new List<string>(new[] { "-", "+" }); }
        }

        public static List<string> DiskretIn
        {
            get { return new List<string>(new[] { "Прямой", "Инверсный", "Фронт", "Спад", "Смена" }); }
        }

        public static List<string> DiskretIndication
        {
            get { return new List<string>(new[] { "Повторитель", "Блинкер" }); }
        }

        public static List<string> ReleType
        {
            get
            {
                List<string> list = new List<string>() {"Повторитель", "Однократный", "Блинкер"};
                // The entry is appended last, so the first three indexes stay the same whichever
                // way the flag is set.
                if (Version_6_84)
                    list.Add("Многократный");
                return list;
            }
        }

        public static List<string> KisType
        {
            get { return new List<string>(new[] { "Откл.", "Вкл." }); }
        }

        public static List<string> KisKontrol
        {
            get { return new List<string>(new[] { "Откл.", "Вкл." }); }
        }

        public static List<string> DiskretOut
        {
            get { return new List<string>(new[] { "Повторитель", "Импульс", "Блинкер" }); }
        }

        public static List<string> DiscretNumbers
        {
            get
            {
                List<string> numbers = new List<string>();
                // Produces one-based labels, "1" through "40".
                for (int i = 0; i < 40; i++)
                {
                    numbers.Add((i + 1).ToString());
                }
                return numbers;
            }
        }

        public static List<string> RelayNames
        {
            get
            {
                List<string> numbers = new List<string>();
                for (int i = 0; i < 6; i++)
                {
                    numbers.Add((i + 1).ToString());
                }
                // Six numbered entries come first, so this named entry sits at index 6, seven
                // entries in all.
                numbers.Add("ЗС");
                return numbers;
            }
        }

        public static List<string> KisNames
        {
            get
            {
                List<string> numbers = new List<string>();
                // Matches the numbered part of RelayNames without the extra named entry, so six
                // entries.
                for (int i = 0; i < 6; i++)
                {
                    numbers.Add((i + 1).ToString());
                }
                return numbers;
            }
        }
    }
}
