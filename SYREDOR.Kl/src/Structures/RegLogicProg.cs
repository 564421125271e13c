using SYREDOR.Devices.Structures;
using SYREDOR.Devices.Structures.Attributes;
using SYREDOR.MBServer;

namespace SYREDOR.Kl.Structures
{
    public class RegLogicProg : StructBase
    {
        private const int COUNT = 128;


        /// <summary>
        /// Both layout entries carry Ignore = true. Number is reached only through its property.
        /// </summary>
        [Layout(0, Count = COUNT, Ignore = true)] private ushort[] _regLogicProg;
        [Layout(1, Ignore = true)] private ushort _number;

        public ushort Number
        {
            get { return _number; }
            set { _number = value; }
        }
    }
}
