using SYREDOR.Devices.Structures;
using SYREDOR.Devices.Structures.Attributes;

namespace SYREDOR.Forms.DeviceSetpointStructures.Bases.DateAndTime
{
    /// <summary>
    /// Дата и время устройства: год, месяц, день, час, минута, секунда, миллисекунды - по слову.
    /// </summary>
    public class DateTimeStruct : StructBase
    {
        [Layout(0)] private ushort _year;
        [Layout(1)] private ushort _month;
        [Layout(2)] private ushort _day;
        [Layout(3)] private ushort _hour;
        [Layout(4)] private ushort _minute;
        [Layout(5)] private ushort _second;
        [Layout(6)] private ushort _millisecond;
    }
}
