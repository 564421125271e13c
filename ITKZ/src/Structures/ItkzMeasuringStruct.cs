/*
 * Decodes one measurement block: a status word followed by present, last-excess and maximum values
 * for phases A, B and C. The status word is split into two byte-wide bit arrays. The nine current
 * words are exposed raw through read-only properties.
 */
using SYREDOR.Devices.Structures;
using SYREDOR.Devices.Structures.Attributes;
using System.Collections;
using Unicon.Common.Connection;

namespace ITKZ.Structures
{
    /// <summary>
    /// ОБЩИЙ
    /// </summary>
    public class ItkzMeasuringStruct : StructBase
    {
        #region Переменные

        [Layout(0)] private ushort _status;
        [Layout(1)] private ushort _iaValue;
        [Layout(2)] private ushort _ibValue;
        [Layout(3)] private ushort _icValue;
        [Layout(4)] private ushort _iaLastexcessValue;
        [Layout(5)] private ushort _ibLastexcessValue;
        [Layout(6)] private ushort _icLastexcessValue;
        [Layout(7)] private ushort _iaMaxValue;
        [Layout(8)] private ushort _ibMaxValue;
        [Layout(9)] private ushort _icMaxValue;

        #endregion

        #region Свойства

            #region Status

            /// <summary>
            /// Built from the low byte only, so index i is status bit i for 0–7. Bits 11–13
            /// described below sit in the high byte and appear in StatusIO at indices 3–5.
            /// </summary>
            public BitArray StatusSI
            {
            // 13 Тип аппаратной части прибора
	        // 1 – МРБ 121
	        // 0 – МРБ 127 
            // 12-11 Обновление информации
	        // 00 – информация обновлена не была
	        // 01 – информация обновлена с интерфейса сигнализации
	        // 11 – информация обновлена с интерфейса обмена данными
            // 3 Исправность реле неисправности
	        // 0 – реле неисправности исправно, 
	        // 1 – обнаружена внутренняя неисправность 
            // 2 Состояние реле ограничения тока фаза А
            // 1 Состояние реле ограничения тока фаза В
            // 0 Состояние реле ограничения тока фаза С
            get
            {
                BitArray siArray = new BitArray(new byte[]
                {
                    Common.LOBYTE(this._status)
                });
                // Inverted so that true means no internal fault was detected, which the device
                // reports as a raw 0.
                siArray[3] = !siArray[3];
                return siArray;
            }
            }

            public BitArray StatusIO
            {
                get
                {
                    // High byte only: index i here is status bit i + 8, so index 5 is bit 13, the
                    // hardware type.
                    BitArray ioArray = new BitArray(new byte[]
                    {
                        Common.HIBYTE(this._status)
                    });
                    return ioArray;
                }
            }
            #endregion

            #region Измерения
            public ushort IaValue
            {
                // Present phase values are returned as raw words without scaling, and they have no
                // setters.
                get { return _iaValue; }
            }
            public ushort IbValue
            {
                get { return _ibValue; }
            }
            public ushort IcValue
            {
                get { return _icValue; }
            }
            #endregion

            #region Сохраненные значения

            /// <summary>
            /// Last-excess values are raw words, exposed read-only like the measurements.
            /// </summary>
            public ushort IaLastexcessValue => _iaLastexcessValue ;
            public ushort IbLastexcessValue => _ibLastexcessValue;
            public ushort IcLastexcessValue => _icLastexcessValue;

            #endregion

            #region Максимальные значения

            /// <summary>
            /// Maximum values are raw words, exposed read-only.
            /// </summary>
            public ushort IaMaxValue => _iaMaxValue;
            public ushort IbMaxValue => _ibMaxValue;
            public ushort IcMaxValue => _icMaxValue;

            #endregion

            #endregion
    }
}
