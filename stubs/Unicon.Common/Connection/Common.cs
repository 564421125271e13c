// Stand-in for the maker's common library (Unicon.Common), not in the tree: word, byte and bit helpers
// with only the members the parts call. A bool "hiFirst" argument means the high byte comes first.
using System;
using System.Collections;
using System.Globalization;
using System.Linq;

namespace Unicon.Common.Connection
{
    public static class Common
    {
        public static byte LOBYTE(this ushort word) => (byte)(word & 0xFF);

        public static byte HIBYTE(this ushort word) => (byte)(word >> 8);

        public static ushort TOWORD(byte hi, byte lo) => (ushort)((hi << 8) | lo);

        public static byte[] TOBYTE(ushort word, bool hiFirst) =>
            hiFirst ? new[] { HIBYTE(word), LOBYTE(word) } : new[] { LOBYTE(word), HIBYTE(word) };

        public static byte[] TOBYTES(this ushort[] words, bool hiFirst) => words.SelectMany(w => TOBYTE(w, hiFirst)).ToArray();

        public static ushort[] TOWORDS(this byte[] bytes, bool hiFirst)
        {
            var words = new ushort[(bytes.Length + 1) / 2];
            for (int i = 0; i < words.Length; i++)
            {
                byte first = bytes[2 * i];
                byte second = 2 * i + 1 < bytes.Length ? bytes[2 * i + 1] : (byte)0;
                words[i] = hiFirst ? TOWORD(first, second) : TOWORD(second, first);
            }
            return words;
        }

        public static bool GetBit(this ushort word, int bit) => (word & (1 << bit)) != 0;

        public static ushort SetBit(this ushort word, int bit, bool value) =>
            (ushort)(value ? word | (1 << bit) : word & ~(1 << bit));

        /// <summary>Keeps only the listed bits of the word, in place (no shift).</summary>
        public static ushort GetBits(ushort word, params int[] bits) =>
            (ushort)(word & bits.Aggregate(0, (mask, bit) => mask | (1 << bit)));

        /// <summary>Writes the low bits of value, in order, into the listed bits of the word.</summary>
        public static ushort SetBits(ushort word, ushort value, params int[] bits)
        {
            for (int i = 0; i < bits.Length; i++)
                word = SetBit(word, bits[i], GetBit(value, i));
            return word;
        }

        public static bool[] GetBitsArray(ushort[] words, int start, int end)
        {
            var result = new bool[end - start + 1];
            for (int i = start; i <= end; i++)
                result[i - start] = GetBit(words[i / 16], i % 16);
            return result;
        }

        public static string GetBitsHEX(bool hiFirst, ushort word) =>
            hiFirst ? word.ToString("X4") : string.Format("{0:X2}{1:X2}", LOBYTE(word), HIBYTE(word));

        public static string BitsToString(BitArray bits)
        {
            var chars = new char[bits.Count];
            for (int i = 0; i < bits.Count; i++)
                chars[i] = bits[i] ? '1' : '0';
            return new string(chars);
        }

        public static ushort BitsToUshort(BitArray bits)
        {
            ushort word = 0;
            for (int i = 0; i < bits.Count && i < 16; i++)
                word = SetBit(word, i, bits[i]);
            return word;
        }

        public static void SwapArrayItems(ref byte[] bytes)
        {
            for (int i = 0; i + 1 < bytes.Length; i += 2)
            {
                byte b = bytes[i];
                bytes[i] = bytes[i + 1];
                bytes[i + 1] = b;
            }
        }

        public static string PlantRestore(string plant) => plant;

        /// <summary>"3.09", "v2.15a" or "1.05 (12)" as a number: the first two digit groups.</summary>
        public static double VersionConverter(string version)
        {
            var groups = System.Text.RegularExpressions.Regex.Matches(version ?? "", @"\d+");
            if (groups.Count == 0)
                throw new FormatException("Неверная версия: " + version);
            string text = groups[0].Value + (groups.Count > 1 ? "." + groups[1].Value : "");
            return double.Parse(text, CultureInfo.InvariantCulture);
        }

        public static string NumberToThreeChar(this double value) => Round(value, 3);

        public static string NumberToFourChar(this double value) => Round(value, 4);

        private static string Round(double value, int digits)
        {
            double abs = Math.Abs(value);
            int whole = abs < 1 ? 1 : (int)Math.Floor(Math.Log10(abs)) + 1;
            return Math.Round(value, Math.Max(0, digits - whole)).ToString(CultureInfo.CurrentCulture);
        }
    }
}
