/*
 * Holds one snapshot of 22 analog words from the device and turns a list of such snapshots into
 * display strings. Each public getter picks one field through a lambda, averages that field over
 * the list with GetMean, and passes the mean to an Analog converter together with a scaling value
 * from MeasureTransStructV70. The values come from the list argument, not from the instance's own
 * fields unless the instance is itself in that list, so callers must pass the collected samples
 * explicitly.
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
    public class AnalogDataBaseStructV70 : StructBase
    {
        /// <summary>
        /// Raw word fields in the order of their Layout indices 0 to 21: the neutral current comes
        /// first, ahead of the phase currents, followed by the sequence currents, Ig, the voltages,
        /// frequency, cos, P and Q.
        /// </summary>
        [Layout(0)] private ushort _in;
        [Layout(1)] private ushort _ia;
        [Layout(2)] private ushort _ib;
        [Layout(3)] private ushort _ic;
        [Layout(4)] private ushort _i0;
        [Layout(5)] private ushort _i1;
        [Layout(6)] private ushort _i2;
        [Layout(7)] private ushort _ig;
        [Layout(8)] private ushort _un;
        [Layout(9)] private ushort _ua;
        [Layout(10)] private ushort _ub;
        [Layout(11)] private ushort _uc;
        [Layout(12)] private ushort _uab;
        [Layout(13)] private ushort _ubc;
        [Layout(14)] private ushort _uca;
        [Layout(15)] private ushort _u0;
        [Layout(16)] private ushort _u1;
        [Layout(17)] private ushort _u2;
        [Layout(18)] private ushort _f;
        [Layout(19)] private ushort _cos;
        [Layout(20)] private ushort _p;
        [Layout(21)] private ushort _q;

        /// <summary>
        /// Averages a ushort field over the list: the selector results are summed in an int,
        /// divided as a double and truncated by the cast, so samples 10 and 11 give 21 / 2 = 10.5
        /// and return 10. Lambdas that read a ushort field bind to this overload, since their
        /// inferred return type matches it exactly.
        /// </summary>
        private ushort GetMean(List<AnalogDataBaseStructV70> list, Func<AnalogDataBaseStructV70, ushort> func)
        {
            int total = list.Count;
            // An empty list returns 0 instead of dividing by zero.
            if (total == 0)
            {
                return 0;
            }
            else
            {
                // The seed 0 makes the running sum an int, so adding ushort samples does not wrap
                // at 65535.
                int sum = list.Aggregate(0, (current, oneStruct) => current + func.Invoke(oneStruct));
                return (ushort)((double)sum / total);
            }
        }

        /// <summary>
        /// Same averaging for int-valued selectors; the cast truncates toward zero, and an empty
        /// list again yields 0.
        /// </summary>
        private int GetMean(List<AnalogDataBaseStructV70> list, Func<AnalogDataBaseStructV70, int> func)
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
        /// Phase currents are scaled with the main transformer value Tt times 40; with Tt of 200
        /// the converter receives 8000 as its factor.
        /// </summary>
        public string GetIa(List<AnalogDataBaseStructV70> list, MeasureTransStructV70 measure)
        {
            var value = this.GetMean(list, o => o._ia);
            return Analog.GetI(value, measure.Tt * 40);
        }

        public string GetIb(List<AnalogDataBaseStructV70> list, MeasureTransStructV70 measure)
        {
            var value = this.GetMean(list, o => o._ib);
            return Analog.GetI(value, measure.Tt * 40);
        }

        public string GetIc(List<AnalogDataBaseStructV70> list, MeasureTransStructV70 measure)
        {
            var value = this.GetMean(list, o => o._ic);
            return Analog.GetI(value, measure.Tt * 40);
        }

        public string GetI1(List<AnalogDataBaseStructV70> list, MeasureTransStructV70 measure)
        {
            var value = this.GetMean(list, o => o._i1);
            return Analog.GetI(value, measure.Tt * 40);
        }

        public string GetI2(List<AnalogDataBaseStructV70> list, MeasureTransStructV70 measure)
        {
            var value = this.GetMean(list, o => o._i2);
            return Analog.GetI(value, measure.Tt * 40);
        }

        public string GetI0(List<AnalogDataBaseStructV70> list, MeasureTransStructV70 measure)
        {
            var value = this.GetMean(list, o => o._i0);
            return Analog.GetI(value, measure.Tt * 40);
        }

        /// <summary>
        /// The neutral current uses the separate Ttnp value times 5 instead of Tt times 40, so it
        /// cannot share the phase-current scaling; Ig below uses the same Ttnp factor.
        /// </summary>
        public string GetIn(List<AnalogDataBaseStructV70> list, MeasureTransStructV70 measure)
        {
            var value = this.GetMean(list, o => o._in);
            return Analog.GetI(value, measure.Ttnp * 5);
        }

        public string GetIg(List<AnalogDataBaseStructV70> list, MeasureTransStructV70 measure)
        {
            var value = this.GetMean(list, o => o._ig);
            return Analog.GetI(value, measure.Ttnp * 5);
        }

        /// <summary>
        /// Power factor and frequency need no transformer data, so their means go straight to their
        /// converters.
        /// </summary>
        public string GetCosF(List<AnalogDataBaseStructV70> list)
        {
            var value = this.GetMean(list, o => o._cos);
            return Analog.GetCosF(value);
        }

        /// <summary>
        /// Reactive and active power are converted with a fixed factor of 1000 rather than with a
        /// value taken from the measure argument.
        /// </summary>
        public string GetQ(List<AnalogDataBaseStructV70> list, MeasureTransStructV70 measure)
        {
            var value = this.GetMean(list, o => o._q);
            return Analog.GetQMr575(value, 1000);
        }

        public string GetP(List<AnalogDataBaseStructV70> list, MeasureTransStructV70 measure)
        {
            var value = this.GetMean(list, o => o._p);
            return Analog.GetPMr575(value,1000);
        }

        public string GetF(List<AnalogDataBaseStructV70> list)
        {
            var value = this.GetMean(list, o => o._f);
            return Analog.GetF(value);
        }

        /// <summary>
        /// Phase, line and sequence voltages all scale with Tn; only Un at the end uses a different
        /// value.
        /// </summary>
        public string GetUa(List<AnalogDataBaseStructV70> list, MeasureTransStructV70 measure)
        {
            var value = this.GetMean(list, o => o._ua);
            return Analog.GetU(value, measure.Tn);
        }

        public string GetUb(List<AnalogDataBaseStructV70> list, MeasureTransStructV70 measure)
        {
            var value = this.GetMean(list, o => o._ub);
            return Analog.GetU(value, measure.Tn);
        }

        public string GetUc(List<AnalogDataBaseStructV70> list, MeasureTransStructV70 measure)
        {
            var value = this.GetMean(list, o => o._uc);
            return Analog.GetU(value, measure.Tn);
        }

        public string GetUab(List<AnalogDataBaseStructV70> list, MeasureTransStructV70 measure)
        {
            var value = this.GetMean(list, o => o._uab);
            return Analog.GetU(value, measure.Tn);
        }

        public string GetUbc(List<AnalogDataBaseStructV70> list, MeasureTransStructV70 measure)
        {
            var value = this.GetMean(list, o => o._ubc);
            return Analog.GetU(value, measure.Tn);
        }

        public string GetUca(List<AnalogDataBaseStructV70> list, MeasureTransStructV70 measure)
        {
            var value = this.GetMean(list, o => o._uca);
            return Analog.GetU(value, measure.Tn);
        }

        public string GetU1(List<AnalogDataBaseStructV70> list, MeasureTransStructV70 measure)
        {
            var value = this.GetMean(list, o => o._u1);
            return Analog.GetU(value, measure.Tn);
        }

        public string GetU2(List<AnalogDataBaseStructV70> list, MeasureTransStructV70 measure)
        {
            var value = this.GetMean(list, o => o._u2);
            return Analog.GetU(value, measure.Tn);
        }

        public string GetU0(List<AnalogDataBaseStructV70> list, MeasureTransStructV70 measure)
        {
            var value = this.GetMean(list, o => o._u0);
            return Analog.GetU(value, measure.Tn);
        }
        /// <summary>
        /// Neutral voltage is scaled by the separate Tnnp value rather than by Tn.
        /// </summary>
        public string GetUn(List<AnalogDataBaseStructV70> list, MeasureTransStructV70 measure)
        {
            var value = this.GetMean(list, o => o._un);
            return Analog.GetU(value, measure.Tnnp);
        }
    }
}
