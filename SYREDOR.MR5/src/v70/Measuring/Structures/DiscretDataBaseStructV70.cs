/*
 * Holds a 28-word block of discrete device state and exposes its bits as BitArrays grouped by
 * meaning. Each property reads fixed words or bytes of the buffer and builds a new BitArray on
 * every access, so callers get a fresh copy each time. Word 17 carries the sign flags of the
 * currents and powers, and ManageSignals merges its own bits with the fault word 5.
 */
using System.Collections;
using SYREDOR.Devices.Structures;
using SYREDOR.Devices.Structures.Attributes;
using Unicon.Common.Connection;

namespace SYREDOR.MR5.v70.Measuring.Structures
{
    public class DiscretDataBaseStructV70 : StructBase
    {
        private const int BASE_SIZE = 28;
        /// <summary>
        /// The whole block is mapped as one array of 28 ushort words starting at layout position 0.
        /// </summary>
        [Layout(0, Count = BASE_SIZE)] private ushort[] _base;

        /// <summary>
        /// Reads a bit pair of word 17: a set higher bit wins and returns an empty string,
        /// otherwise a set lower bit gives "-" and a clear pair gives "+". For InSign, bits 1 and 0
        /// as 01 yield "-", while 10 or 11 yield an empty string.
        /// </summary>
        private string GetSign(int higt, int low)
        {
            if (Common.GetBit(this._base[17], higt))
            {
                return string.Empty;
            }
            else if (Common.GetBit(this._base[17], low))
            {
                return "-";
            }
            else
            {
                return "+";
            }

        }
        public string InSign => this.GetSign(1, 0);
        public string IaSign => this.GetSign(3, 2);
        public string IbSign => this.GetSign(5, 4);
        public string IcSign => this.GetSign(7, 6);
        public string I0Sign => this.GetSign(9, 8);
        public string I1Sign => this.GetSign(11, 10);
        public string I2Sign => this.GetSign(13, 12);

        /// <summary>
        /// Each power sign has a single bit, bit 14 or 15 of word 17, so it is always "-" or "+".
        /// </summary>
        public string SignP => Common.GetBit(this._base[17], 14) ? "-" : "+";

        public string SignQ => Common.GetBit(this._base[17], 15) ? "-" : "+"; 

        public BitArray ManageSignals
        {
            get
            {
                bool[] manageSignals = Common.GetBitsArray(_base, 0, 9);
                // Entry 9 is cleared whenever bit 15 of the fault word, the top bit of word 5, is
                // set.
                manageSignals[9] &= !(this.FaultSignals[15]); //Общая неисправность
                return new BitArray(manageSignals);
            }
        }

        public BitArray AdditionalSignals
        {
            get
            {
                // Only the upper half of the low byte of word 2 is kept: byte bits 4 to 7 become
                // result entries 0 to 3.
                BitArray res = new BitArray(new byte[] {Common.LOBYTE(this._base[2])});
                BitArray res1 = new BitArray(4);
                for (int i = 0; i < 4; i++)
                {
                    res1[i] = res[i + 4];
                }
                return res1;
            }
        }

        public BitArray Indicators => new BitArray(new byte[] { Common.HIBYTE(this._base[2]) });

        /// <summary>
        /// BitArray takes bytes low bit first, so entries 0 to 15 come from word 9 and 16 to 23
        /// from the low byte of word 10; the high byte of word 10 holds the outputs.
        /// </summary>
        public BitArray InputSignals => new BitArray(new byte[] { Common.LOBYTE(this._base[9]), Common.HIBYTE(this._base[9]), Common.LOBYTE(this._base[10]) });

        public BitArray OutputSignals => new BitArray(new byte[] { Common.HIBYTE(this._base[10]) });
        public BitArray Rele => new BitArray(new byte[] {Common.LOBYTE(this._base[3]), Common.HIBYTE(this._base[3])});
        public BitArray LimitSignals
        {
            get
            {
                // Seven bytes give 56 entries spanning words 11 to 13 and the low byte of word 14;
                // Ssl continues from the high byte of word 14.
                return new BitArray(new byte[] { Common.LOBYTE(this._base[11]), Common.HIBYTE(this._base[11]),
                Common.LOBYTE(this._base[12]), Common.HIBYTE(this._base[12]), 
                Common.LOBYTE(this._base[13]), Common.HIBYTE(this._base[13]), 
                Common.LOBYTE(this._base[14])});                    
            }
        }
        public BitArray Ssl
        {
            get
            {
                return new BitArray(new byte[] { Common.HIBYTE(this._base[14]),
                Common.LOBYTE(this._base[15]), Common.HIBYTE(this._base[15])});                
            }
        }
        public BitArray Automation => new BitArray(new byte[] { Common.HIBYTE(this._base[8]) });

        public BitArray FaultSignals => new BitArray(new byte[] { Common.LOBYTE(this._base[5]), Common.HIBYTE(this._base[5]) });

        public BitArray FaultState => new BitArray(new byte[] { Common.LOBYTE(this._base[4]) });
    }
}
