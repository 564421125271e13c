/*
 * Holds a static list of signal strings for each device, which is edited through the static
 * userData map. Both methods take the list index from userData["inOutType"], so userData must be
 * set before either is called, and devices missing from the dictionary are ignored.
 */
using System.Collections.Generic;
using System;
using SYREDOR.Devices;

namespace SYREDOR.Forms
{
    public class StringsSignals
    {
        private static Dictionary<Device, List<string>> _signalsDictionary = new Dictionary<Device, List<string>>();

        public static Dictionary<string, string> userData;

        /// <summary>
        /// выходные сигналы устройства
        /// </summary>
        public static Dictionary<Device, List<string>> SignalsDictionary => _signalsDictionary;
        public static List<string> GetNewSignalsList() => new List<string>();
        /// <summary>
        /// Удаляет сигнал по его номеру
        /// </summary>
        public static void RemoveSign(Device device)
        {
            if (!SignalsDictionary.ContainsKey(device)) return;
            int inOutType = Convert.ToInt32(userData["inOutType"]);
            // Removing and then inserting at the same index keeps the list length, so the other
            // signals stay at their indexes.
            SignalsDictionary[device].RemoveAt(inOutType);
            // Index 4 gives " 5" and index 11 gives "12", so one-digit numbers are padded to a
            // width of two.
            string num = inOutType + 1 < 10 ? " " + (inOutType + 1) : (inOutType + 1).ToString();
            SignalsDictionary[device].Insert(inOutType, num);
        }
        /// <summary>
        /// Обновляет словарь выходных сигналов
        /// </summary>
        public static void UpdateLists(Device device)
        {
            if (!SignalsDictionary.ContainsKey(device)||!userData.ContainsKey("sign")||userData["sign"]==string.Empty) return;
            int inputType = Convert.ToInt32(userData["inOutType"]);
            // An index outside the list throws instead of adding a new entry.
            SignalsDictionary[device].RemoveAt(inputType);
            SignalsDictionary[device].Insert(inputType, userData["sign"]);
        }
    }
}
