/*
 * Supplies the baud-rate lists offered for the device speed settings. Both properties build a new
 * list on every read, so a caller that changes one cannot affect later reads.
 */
using System.Collections.Generic;

namespace ITKZ
{
    public static class Strings
    {

        public static List<string> DeviceSpeed1 {
            get { 
            List<string> list = new List<string>
            { 
                "115200",
                "19200"
            };
            return list;
            }
            }
        /// <summary>
        /// List order is part of the stored format: NumAndSpeedDevice2 stores list index + 1 as the
        /// speed code, so 9600 is code 1 and 115200 is code 5.
        /// </summary>
        public static List<string> DeviceSpeed2 => new List<string>
        { 
            "9600",
            "19200",
            "38400",
            "57600",
            "115200"
        };
    }
}
