// Stand-in for the COM server SerialServer, not in the tree (no COM here): CServerClass.ExistPorts lists the
// machine's serial ports as port numbers, the numbers RtuConnection opens ("COMn" on Windows, /dev/ttySn elsewhere).
using System.IO.Ports;
using System.Linq;
using System.Text.RegularExpressions;

namespace SerialServer
{
    public class CServerClass
    {
        /// <summary>The numbers of the serial ports present, one byte each (a byte[] in an object, as COM gives it).</summary>
        public object ExistPorts =>
            SerialPort.GetPortNames()
                .Select(name => Regex.Match(name, @"^(?:COM|/dev/ttyS)(\d+)$"))
                .Where(m => m.Success && int.Parse(m.Groups[1].Value) < 256)
                .Select(m => byte.Parse(m.Groups[1].Value))
                .Distinct().OrderBy(n => n).ToArray();
    }
}
