/*
 * Holds three int line-voltage words and converts their averages over a list of samples to display
 * strings through Analog.GetU801, scaled by the Tn value of the measuring transformer
 * configuration.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SYREDOR.Devices.Structures;
using SYREDOR.Devices.Structures.Attributes;
using SYREDOR.Forms.MeasuringClasses;
using SYREDOR.MR5.v70.Configuration.Structures.MeasuringTransformer;
using static SYREDOR.Forms.MeasuringClasses.ValuesConverterCommon;

namespace SYREDOR.MR5.v70.Measuring.Structures
{
    public class LinerAnalogBaseStruct : StructBase
    {
        /// <summary>
        /// These fields are int rather than ushort, so negative readings stay negative through
        /// averaging.
        /// </summary>
        [Layout(0)] private int _uab;
        [Layout(1)] private int _ubc;
        [Layout(2)] private int _uca;

        /// <summary>
        /// Sums the selected values in an int, divides as a double and casts back, which truncates
        /// toward zero: samples -3 and -2 give -2.5 and return -2. An empty list returns 0.
        /// </summary>
        private int GetMean(List<LinerAnalogBaseStruct> list, Func<LinerAnalogBaseStruct,int> func)
        {
            int total = list.Count;
            if (total == 0)
            {
                return 0;
            }
            else
            {
                int sum = list.Aggregate(0, (current, oneStruct) => current + func.Invoke(oneStruct));
                return (int)((double)sum / total);
            }
        }

        /// <summary>
        /// Each getter averages one line voltage over the list, so the result depends only on the
        /// passed samples and Tn.
        /// </summary>
        public string GetUab(List<LinerAnalogBaseStruct> list, MeasureTransStructV70 measure)
        {
            var value = this.GetMean(list, o => o._uab);
            return Analog.GetU801(value, measure.Tn);
        }

        public string GetUbc(List<LinerAnalogBaseStruct> list, MeasureTransStructV70 measure)
        {
            var value = this.GetMean(list, o => o._ubc);
            return Analog.GetU801(value, measure.Tn);
        }

        public string GetUca(List<LinerAnalogBaseStruct> list, MeasureTransStructV70 measure)
        {
            var value = this.GetMean(list, o => o._uca);
            return Analog.GetU801(value, measure.Tn);
        }
    }
}
