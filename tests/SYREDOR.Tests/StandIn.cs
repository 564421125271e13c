using System;
using System.Diagnostics;
using System.IO;
using System.Threading.Tasks;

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
