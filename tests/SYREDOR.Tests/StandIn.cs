using System;
using System.Diagnostics;
using System.IO;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using SYREDOR.Devices;
using SYREDOR.Devices.MemoryEntityClasses;
using SYREDOR.Devices.StructHelperClasses.Interfaces;
using SYREDOR.MBServer;
using Xunit;

namespace SYREDOR.Tests
{
    /// <summary>
    /// Runs the device stand-in (stubs/DeviceStandIn, a Modbus slave on 127.0.0.1) for a test:
    /// <c>using (var dev = StandIn.Start("cs.map")) { ... dev.Port ... }</c>. Map names are looked up in the maps
    /// folder next to the exe; filesFolder is served through the file mailbox; port 0 takes a free port, another
    /// value starts it again on a port a stopped one had.
    /// </summary>
    public sealed class StandIn : IDisposable
    {
        private readonly Process _process;

        static StandIn()
        {
            // Mono's window synchronization context marshals to the thread that first made a control: the tests'
            // thread, as the program's window thread, and not an exchange thread that shows a message.
            System.Windows.Forms.WindowsFormsSynchronizationContext.AutoInstall.ToString();
        }

        private StandIn(Process process, int port)
        {
            _process = process;
            Port = port;
        }

        public int Port { get; }

        public static StandIn Start(string map, string filesFolder = null, int port = 0)
        {
            string dir = AppDomain.CurrentDomain.BaseDirectory;
            string exe = Path.Combine(dir, "DeviceStandIn.exe");
            string mapFile = File.Exists(map) ? map : Path.Combine(dir, "maps", map);
            string args = $"{port} \"{mapFile}\"" + (filesFolder == null ? "" : $" \"{filesFolder}\"");
            bool mono = Type.GetType("Mono.Runtime") != null;
            var process = new Process
            {
                StartInfo = new ProcessStartInfo(mono ? "mono" : exe, mono ? $"\"{exe}\" {args}" : args)
                {
                    UseShellExecute = false,
                    RedirectStandardOutput = true,
                    RedirectStandardError = true,
                    CreateNoWindow = true
                }
            };
            var listening = new TaskCompletionSource<int>();
            process.OutputDataReceived += (s, e) =>
            {
                if (e.Data != null && e.Data.StartsWith("listening on "))
                    listening.TrySetResult(int.Parse(e.Data.Substring(e.Data.LastIndexOf(':') + 1)));
            };
            process.ErrorDataReceived += (s, e) => { };
            process.Start();
            process.BeginOutputReadLine();
            process.BeginErrorReadLine();
            if (!listening.Task.Wait(20000))
            {
                process.Kill();
                throw new InvalidOperationException("the device stand-in did not start: " + exe + " " + args);
            }
            return new StandIn(process, listening.Task.Result);
        }

        /// <summary>A device of the type on a Modbus connected to this stand-in over TCP, built as the program's DeviceManager
        /// builds it.</summary>
        public Device Connect(Type type, byte number = 1, ModbusType mbType = ModbusType.ModbusTcp)
        {
            var socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp) { ReceiveTimeout = 1000 };
            socket.Connect("127.0.0.1", Port);
            var mb = new Modbus();
            mb.SetNetworkConnection(socket, mbType);
            var device = (Device)Activator.CreateInstance(type, mb);
            device.DeviceNumber = number;
            return device;
        }

        public T Connect<T>(byte number = 1) where T : Device => (T)Connect(typeof(T), number);

        /// <summary>Runs a read (or write) of the entity and waits for its AllReadOk (AllWriteOk).</summary>
        public static void Run<T>(MemoryEntity<T> entity, bool write = false) where T : IStruct, IStructInit, new()
        {
            var done = new ManualResetEvent(false);
            bool ok = false;
            MemoryEntityOperationComplite okHandler = s => { ok = true; done.Set(); };
            MemoryEntityOperationComplite failHandler = s => done.Set();
            if (write) { entity.AllWriteOk += okHandler; entity.AllWriteFail += failHandler; entity.SaveStruct(); }
            else { entity.AllReadOk += okHandler; entity.AllReadFail += failHandler; entity.LoadStruct(); }
            Assert.True(done.WaitOne(15000) && ok);
            entity.AllReadOk -= okHandler;
            entity.AllWriteOk -= okHandler;
            entity.AllReadFail -= failHandler;
            entity.AllWriteFail -= failHandler;
        }

        public void Dispose()
        {
            try
            {
                if (!_process.HasExited)
                {
                    _process.Kill();
                    _process.WaitForExit(5000);
                }
            }
            catch (InvalidOperationException)
            {
            }
            _process.Dispose();
        }
    }
}
