/*
 * Holds one pin's name and its option text, compared against the "direct" and "inverse" values
 * given by Option.
 */
using System.Collections.Generic;


namespace VELLATEC.UDZT
{
    class PinData
    {
        public static Dictionary<bool, string> Option
        {
            // A new map is built on each access.
            get { return new Dictionary<bool, string>() { { false, "direct" }, { true, "inverse" } }; }
        }
        public string _name;
        public string _option;
        public PinData(string name, string dir)
        {
            _name = name;
            _option = dir;
        }
    }
}
