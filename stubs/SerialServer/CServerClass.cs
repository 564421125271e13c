// Stand-in for the COM server SerialServer, not in the tree (no COM here): CServerClass.ExistPorts lists the
// machine's serial ports as port numbers, the numbers RtuConnection opens ("COMn" on Windows, /dev/ttyS(n-1)
// elsewhere, so that port 0 is no port, as on Windows).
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
                .Select(name => Regex.Match(name, @"^(COM|/dev/ttyS)(\d+)$"))
                .Select(m => m.Success ? int.Parse(m.Groups[2].Value) + (m.Groups[1].Value == "COM" ? 0 : 1) : 256)
                .Where(n => n < 256)
                .Select(n => (byte)n)
                .Distinct().OrderBy(n => n).ToArray();
    }
}
