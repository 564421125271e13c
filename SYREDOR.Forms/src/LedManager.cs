using System.Collections;
using System.Windows.Forms;

namespace SYREDOR.Forms
{
    /// <summary>
    /// Static helpers that set LedControl states from flags; the array setters return quietly when
    /// the leds or the source values are null.
    /// </summary>
    public class LedManager
    {
        public static void TurnOffLeds(LedControl[] leds)
        {
            if (leds == null)
                return;
            for (int i = 0; i < leds.Length; i++)
            {
                leds[i].State = LedState.Off;
            }
        }
        /// <summary>
        /// Выключает светодиод
        /// </summary>
        /// <param name="led">the led control</param>
        public static void TurnOffLed(LedControl led)
        {
            led.State = LedState.Off;
        }
        /// <summary>
        /// проверяет созданы ли контролы
        /// </summary>
        /// <param name="ctrls">контролы</param>
        /// <returns>true если все созданы</returns>
        public static bool IsControlsCreated(Control[] ctrls)
        {
            bool result = true;
            for (int i = 0; i < ctrls.Length; i++)
            {
                // Stops at the first control that is not yet created; an empty array gives true.
                if (!ctrls[i].Created)
                {
                    result = false;
                    break;
                }
            }
            return result;
        }
        /// <summary>
        /// устанавливает светодиоды из bitArray
        /// </summary>
        /// <param name="leds">the leds array</param>
        /// <param name="bits">the bit array</param>
        public static void SetLeds(LedControl[] leds, BitArray bits)
        {
            if (bits == null || leds == null) return;
            // Walks the LED count, so the bit array needs at least leds.Length bits or the indexer
            // throws.
            for (int i = 0; i < leds.Length; i++)
            {
                // Casts the flag to LedState as 1 or 0, so the enum's values 0 and 1 decide which
                // states a true and a false bit give.
                leds[i].State = (LedState) (bits[i] ? 1 : 0);
            }
        }
        /// <summary>
        /// устанавливает светодиоды из boolArray
        /// </summary>
        /// <param name="leds">the leds array</param>
        /// <param name="bits">the bit array</param>
        public static void SetLeds(LedControl[] leds, bool[] bits)
        {
            if (bits == null || leds == null) return;
            // Cuts the longer array to the shorter one's length, so only the pairs both arrays
            // hold are set; with 5 leds and 3 flags, only the first 3 leds change.
            if (leds.Length > bits.Length)
                System.Array.Resize(ref leds, bits.Length);
            else if (leds.Length < bits.Length)
            {
                System.Array.Resize(ref bits, leds.Length);
            }
            for (int i = 0; i < leds.Length; i++)
            {
                leds[i].State = (LedState) (bits[i] ? 1 : 0);
            }
        }

        public static void SetLed(LedControl led, bool bit)
        {
            if (led == null)
                return;
            led.State = (LedState) (bit ? 1 : 0);
        }

        /// <summary>
        /// устанавливает светодиоды кроме заданных
        /// </summary>
        /// <param name="leds">the leds array</param>
        /// <param name="bits">the bit array</param>
        /// <param name="offLeds">the offled numbers array</param>
        public static void SetExtraLeds(LedControl[] leds, bool[] bits, int[] offLeds)
        {
            if (bits == null || leds == null) return;
            for (int i = 0; i < leds.Length; i++)
            {
                // Entries of offLeds are 1-based, so an entry of 3 forces leds[2] off.
                leds[i].State = (LedState)(bits[i] ? 1 : 0);
                foreach (int offLed in offLeds)
                {
                    if (i == offLed-1)
                    {
                        leds[i].State = LedState.Off;
                        break;
                    }
                }
            }
        }

        public static void SetLed(LedControl led, bool? bit)
        {
            if (led == null)
                return;
            switch (bit)
            {
                // A true value gives NoSignaled and a false value gives Signaled; null turns the
                // LED off.
                case true:
                    led.State=LedState.NoSignaled;
                    break;
                case false:
                    led.State = LedState.Signaled;
                    break;
                default:
                    led.State = LedState.Off;
                    break;
            }
            
        }

        /// <summary>
        /// устанавливает светодиоды из bitArray наоборот
        /// </summary>
        /// <param name="leds">the leds array</param>
        /// <param name="bits">the bit array</param>
        public static void SetLedsReverse(LedControl[] leds, BitArray bits)
        {
            if (bits == null || leds == null) return;
            for (int i = 0; i < leds.Length; i++)
            {
                // Reads bits from the end of the LED count, not of the bit array; with 4 leds,
                // leds[0] takes bits[3] and leds[3] takes bits[0].
                leds[i].State = (LedState) (bits[leds.Length - i - 1] ? 1 : 0);
            }
        }
    }
}
