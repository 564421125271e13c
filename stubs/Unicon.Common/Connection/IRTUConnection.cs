// Stand-in for the maker's common library (Unicon.Common), not in the tree: Modbus RTU over a serial port.
using System;
using System.IO.Ports;
using System.Threading;
using Unicon.Common.Connection.Queries;

namespace Unicon.Common.Connection
{
    public interface IRTUConnection
    {
        bool Invalid { get; set; }
        bool Opened { get; }
        int PortNum { get; }
        int BaudeRate { get; }
        void Open();
        void Close();
        void PurgeCOM();
        /// <summary>Sends the query's frame and gives the reply, or null when the device does not answer.</summary>
        void ProcessQuery(Query query, out byte[] answer);
    }

    public class RtuConnection : IRTUConnection
    {
        private readonly SerialPort _port;

        public RtuConnection(int portNum, int baudeRate = 115200, int timeout = 1000)
        {
            PortNum = portNum;
            _port = new SerialPort(PortName(portNum), baudeRate, Parity.None, 8, StopBits.One) { ReadTimeout = timeout, WriteTimeout = timeout };
        }

        /// <summary>"COMn" on Windows; elsewhere the n-th serial device, /dev/ttyS(n-1), so that port 0 is no port.</summary>
        public static string PortName(int portNum) =>
            Environment.OSVersion.Platform == PlatformID.Unix ? "/dev/ttyS" + (portNum - 1) : "COM" + portNum;

        public bool Invalid { get; set; }
        public bool Opened => _port.IsOpen;
        public int PortNum { get; }
        public int BaudeRate => _port.BaudRate;

        public void Open() => _port.Open();

        public void Close() => _port.Close();

        public void PurgeCOM()
        {
            _port.DiscardInBuffer();
            _port.DiscardOutBuffer();
        }

        public void ProcessQuery(Query query, out byte[] answer)
        {
            answer = null;
            byte[] request = query.ToBytes();
            PurgeCOM();
            _port.Write(request, 0, request.Length);
            var reply = new System.Collections.Generic.List<byte>();
            DateTime deadline = DateTime.Now.AddMilliseconds(_port.ReadTimeout);
            while (DateTime.Now < deadline)
            {
                if (_port.BytesToRead == 0)
                {
                    if (reply.Count >= 5)
                        break;
                    Thread.Sleep(5);
                    continue;
                }
                var buf = new byte[_port.BytesToRead];
                reply.AddRange(new ArraySegment<byte>(buf, 0, _port.Read(buf, 0, buf.Length)));
                Thread.Sleep(5);
            }
            if (reply.Count > 0)
                answer = reply.ToArray();
        }
    }
}
