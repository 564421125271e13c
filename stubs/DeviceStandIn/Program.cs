// Stand-in for a device (a protection relay or controller, a host this machine lacks): a Modbus slave on
// 127.0.0.1 that the program and the tests talk to instead of the real hardware.
//
// Usage:  mono DeviceStandIn.exe <port> <mapfile> [filesFolder]
//   <port>         TCP port on 127.0.0.1; 0 picks a free one. The first line printed is "listening on 127.0.0.1:<port>".
//   <mapfile>      register map (format below); one map per device plug-in is in maps/ next to the exe.
//   [filesFolder]  folder on disk served as the device file system through the file mailbox.
// It serves any number of connections until it is killed.
//
// Framing, detected per frame on the same port: Modbus TCP (MBAP header + unit + PDU) and raw RTU frames
// (unit + PDU + CRC-16/MODBUS, low byte first). Each reply is sent in one write.
// Functions 1, 2, 3, 4, 5, 6 and 16 on ONE map of 65536 16-bit registers, zero unless the map sets them:
// FC3 and FC4 read the words FC6 and FC16 write; FC1, FC2 and FC5 address bit i = bit i%16 of register i/16;
// FC5 ON = 0xFF00 or 0x00FF, OFF = 0. Other functions get exception 1, addresses past 0xFFFF exception 2,
// bad counts or values exception 3. Every unit address is answered unless the map names one ("unit N").
//
// Map file: plain text (UTF-8), one entry per line; blank lines and lines starting with '#' are skipped.
//   unit <n>                      answer only unit address n (requests to other units get no reply)
//   <address> words <w> <w> ...   consecutive registers from address
//   <address> text <text>         the text after "text " in cp1251, two characters per register, the first in the
//                                 LOW byte as the devices pack it; an odd last character gets a zero high byte
//   <address> records <size> <source> [<index>]
//                                 a journal window, as the devices keep one: record i (size words, held in this map
//                                 from source + i*size) is shown at address. Writing n to the index register (default
//                                 the window's first word) shows record n; a read that reaches the window's last word
//                                 moves on to the next record. Record 0 is shown at the start.
// Numbers are decimal or hex with 0x. Example:  0x0500 text MR 762 X T12N4D26R19 3.00
//
// File mailbox (the device file system): command text at 0x5000 (256 registers), status text at 0x5100 (128),
// data at 0x5200 (1024 registers = 2048 bytes); bytes are packed first in the low byte. A write to the command
// area clears the status; when the words written hold the terminating zero byte, the command (the text from
// 0x5000 up to that zero) runs on the files folder, its reply bytes go to 0x5200 and the status becomes
// "<COMMAND> <error> 0 0 0 <reply byte count>", error 0 = done. Errors use the FAT file system numbers:
// 1 block CRC mismatch, 3 no files folder, 4 no file, 5 no path, 7 denied (wrong password, directory not empty),
// 8 already exists, 9 bad descriptor, 19 unknown command or bad arguments.
//   GETNUMBER                      new session number (decimal)
//   FILEOPEN <pwd>;<mode>;<path>   descriptor (decimal); mode bits 1 read, 2 write, 4 create new, 8 create always,
//                                  16 open always (the program sends 1 to read and 10 to write)
//   FILEREAD <d>;<n>               the next n (at most 2048) bytes of the file; 0 bytes at its end
//   FILEWRITE <d>;<len>;<crc>      writes len bytes from 0x5200; crc = decimal CRC-16/MODBUS of those bytes
//   FILECLOSE <d>
//   FILEDEL <pwd>;<path>           deletes a file or an empty directory
//   GETDIR / SETDIR <path>         current directory, as "0:\path"
//   CREATEDIR <path>
//   GETELEMENTDIR <path>           first entry of the directory; bare GETELEMENTDIR gives the next; empty after the
//                                  last. Entry: name;attr;size;date;time;<8.3 name padded to 13><parent>, attr 16 =
//                                  directory, 32 = file, date and time FAT-packed (decimal), parent "0:" + path with
//                                  '\' between names (e.g. "0:Boot")
//   DISKINFO                       "total;free" in bytes (a 16 MB disk; files take whole 1024-byte clusters)
//   FORMAT <pwd>                   empties the folder
//   NEWPASSWORD <old>;<new>
// <pwd> is the password in hex: starting from s = the session number of the last GETNUMBER (0 before any), for
// each cp1251 byte b: s = (s*99+53) mod 256, then hex2((b+s) mod 256); NEWPASSWORD continues s from old to new.
// The password starts as "АААА". Paths starting with "0:" start at the root, others at the current directory;
// '\' or '/' separate names, ".." goes up (never above the folder).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace DeviceStandIn
{
    internal static class Program
    {
        private static readonly ushort[] Regs = new ushort[65536];
        private static readonly object Sync = new object();
        private static int _unit = -1;
        private static FileMailbox _mailbox;
        /// <summary>Journal windows: address, size, source, index register, record shown.</summary>
        private static readonly List<int[]> Windows = new List<int[]>();

        private static int Main(string[] args)
        {
            if (args.Length < 2)
            {
                Console.Error.WriteLine("usage: DeviceStandIn.exe <port> <mapfile> [filesFolder]");
                return 2;
            }
            LoadMap(args[1]);
            _mailbox = new FileMailbox(Regs, args.Length > 2 ? Path.GetFullPath(args[2]) : null);
            var listener = new TcpListener(IPAddress.Loopback, int.Parse(args[0]));
            listener.Start();
            Console.WriteLine("listening on 127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port);
            Console.Out.Flush();
            while (true)
            {
                TcpClient client = listener.AcceptTcpClient();
                new Thread(() => Serve(client)) { IsBackground = true }.Start();
            }
        }

        private static void LoadMap(string file)
        {
            foreach (string raw in File.ReadAllLines(file))
            {
                string line = raw.TrimEnd('\r');
                string[] tok = line.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
                if (tok.Length == 0 || tok[0].StartsWith("#"))
                    continue;
                if (tok[0] == "unit")
                {
                    _unit = Number(tok[1]);
                    continue;
                }
                int address = Number(tok[0]);
                if (tok[1] == "words")
                {
                    for (int i = 2; i < tok.Length; i++)
                        Regs[address++] = (ushort)Number(tok[i]);
                }
                else if (tok[1] == "text")
                {
                    int at = line.IndexOf("text", line.IndexOf(tok[0], StringComparison.Ordinal) + tok[0].Length, StringComparison.Ordinal);
                    string text = line.Length > at + 5 ? line.Substring(at + 5) : "";
                    PutBytes(Regs, address, Encoding.GetEncoding(1251).GetBytes(text));
                }
                else if (tok[1] == "records")
                {
                    Windows.Add(new[] { address, Number(tok[2]), Number(tok[3]), tok.Length > 4 ? Number(tok[4]) : address, 0 });
                }
                else
                {
                    throw new FormatException("map line not understood: " + line);
                }
            }
            foreach (int[] window in Windows)
                Show(window, 0);
        }

        private static void Show(int[] window, int record)
        {
            window[4] = record;
            Array.Copy(Regs, window[2] + record * window[1], Regs, window[0], window[1]);
        }

        /// <summary>Shows the record whose number was written to a window's index register.</summary>
        private static void Select(int address, int count)
        {
            foreach (int[] window in Windows.Where(w => w[3] >= address && w[3] < address + count))
                Show(window, Regs[window[3]]);
        }

        private static int Number(string s) =>
            s.StartsWith("0x", StringComparison.OrdinalIgnoreCase) ? Convert.ToInt32(s.Substring(2), 16) : int.Parse(s);

        /// <summary>Bytes into registers from address, the first of each pair in the low byte.</summary>
        internal static void PutBytes(ushort[] regs, int address, byte[] bytes)
        {
            for (int i = 0; i < bytes.Length; i += 2)
                regs[address + i / 2] = (ushort)(bytes[i] | (i + 1 < bytes.Length ? bytes[i + 1] << 8 : 0));
        }

        private static void Serve(TcpClient client)
        {
            try
            {
                using (client)
                {
                    NetworkStream stream = client.GetStream();
                    var buffer = new List<byte>();
                    var chunk = new byte[4096];
                    int n;
                    while ((n = stream.Read(chunk, 0, chunk.Length)) > 0)
                    {
                        buffer.AddRange(chunk.Take(n));
                        byte[] reply;
                        while (TakeFrame(buffer, out reply))
                        {
                            if (reply != null)
                                stream.Write(reply, 0, reply.Length);
                        }
                    }
                }
            }
            catch (IOException)
            {
            }
            catch (SocketException)
            {
            }
        }

        /// <summary>
        /// Takes one whole frame off the front of the buffer and builds its reply (null when it is for another
        /// unit). An RTU frame is recognised by its CRC, a Modbus TCP frame by the zero protocol id; the length
        /// comes from the function code, since the client fills only the low byte of the MBAP length.
        /// </summary>
        private static bool TakeFrame(List<byte> buf, out byte[] reply)
        {
            reply = null;
            int rtuLen = RequestLength(buf, 1);
            if (rtuLen > 0 && buf.Count >= rtuLen + 2 && Crc(buf, rtuLen) == (buf[rtuLen] | buf[rtuLen + 1] << 8))
            {
                byte[] pdu = Answer(buf[0], buf.Skip(1).Take(rtuLen - 1).ToArray());
                if (pdu != null)
                {
                    var frame = new List<byte> { buf[0] };
                    frame.AddRange(pdu);
                    ushort crc = Crc(frame, frame.Count);
                    frame.Add((byte)crc);
                    frame.Add((byte)(crc >> 8));
                    reply = frame.ToArray();
                }
                buf.RemoveRange(0, rtuLen + 2);
                return true;
            }
            if (buf.Count >= 8 && buf[2] == 0 && buf[3] == 0)
            {
                int tcpLen = RequestLength(buf, 7);
                if (tcpLen < 0)
                    tcpLen = 6 + (buf[4] << 8 | buf[5]);
                if (tcpLen == 0 || buf.Count < tcpLen)
                    return false;
                byte[] pdu = Answer(buf[6], buf.Skip(7).Take(tcpLen - 7).ToArray());
                if (pdu != null)
                {
                    int len = pdu.Length + 1;
                    var frame = new List<byte> { buf[0], buf[1], 0, 0, (byte)(len >> 8), (byte)len, buf[6] };
                    frame.AddRange(pdu);
                    reply = frame.ToArray();
                }
                buf.RemoveRange(0, tcpLen);
                return true;
            }
            // Bytes that start neither frame are dropped, so a broken frame cannot block the link.
            if (buf.Count >= 8 && (rtuLen < 0 || rtuLen > 0 && buf.Count >= rtuLen + 2) || buf.Count > 600)
                buf.Clear();
            return false;
        }

        /// <summary>
        /// Length up to the end of the request PDU whose function code is at buf[at] (without an RTU CRC);
        /// 0 when more bytes are needed, -1 for an unknown function.
        /// </summary>
        private static int RequestLength(List<byte> buf, int at)
        {
            if (buf.Count <= at)
                return 0;
            switch (buf[at])
            {
                case 1: case 2: case 3: case 4: case 5: case 6:
                    return at + 5;
                case 16:
                    return buf.Count > at + 5 ? at + 6 + buf[at + 5] : 0;
                default:
                    return -1;
            }
        }

        internal static ushort Crc(IList<byte> data, int len)
        {
            ushort crc = 0xFFFF;
            for (int i = 0; i < len; i++)
            {
                crc ^= data[i];
                for (int bit = 0; bit < 8; bit++)
                    crc = (crc & 1) != 0 ? (ushort)((crc >> 1) ^ 0xA001) : (ushort)(crc >> 1);
            }
            return crc;
        }

        /// <summary>The reply PDU (function code first) for a request PDU, or null when the unit is not ours.</summary>
        private static byte[] Answer(byte unit, byte[] pdu)
        {
            if (_unit >= 0 && unit != _unit)
                return null;
            byte func = pdu[0];
            if (pdu.Length < 5)
                return Error(func, 1);
            int address = pdu[1] << 8 | pdu[2];
            int value = pdu[3] << 8 | pdu[4];
            lock (Sync)
            {
                switch (func)
                {
                    case 1:
                    case 2:
                        if (value < 1 || value > 2000)
                            return Error(func, 3);
                        if (address + value > 0x100000)
                            return Error(func, 2);
                        var bits = new byte[(value + 7) / 8];
                        for (int i = 0; i < value; i++)
                        {
                            int bit = address + i;
                            if ((Regs[bit / 16] >> (bit % 16) & 1) != 0)
                                bits[i / 8] |= (byte)(1 << (i % 8));
                        }
                        return new[] { func, (byte)bits.Length }.Concat(bits).ToArray();
                    case 3:
                    case 4:
                        if (value < 1 || value > 125)
                            return Error(func, 3);
                        if (address + value > 0x10000)
                            return Error(func, 2);
                        var words = new List<byte> { func, (byte)(value * 2) };
                        for (int i = 0; i < value; i++)
                        {
                            words.Add((byte)(Regs[address + i] >> 8));
                            words.Add((byte)Regs[address + i]);
                        }
                        foreach (int[] window in Windows.Where(w => w[0] + w[1] > address && w[0] + w[1] <= address + value))
                            Show(window, window[4] + 1);
                        return words.ToArray();
                    case 5:
                        if (value != 0xFF00 && value != 0x00FF && value != 0)
                            return Error(func, 3);
                        if (value != 0)
                            Regs[address / 16] |= (ushort)(1 << (address % 16));
                        else
                            Regs[address / 16] &= (ushort)~(1 << (address % 16));
                        return pdu.Take(5).ToArray();
                    case 6:
                        Regs[address] = (ushort)value;
                        _mailbox.Written(address, 1);
                        Select(address, 1);
                        return pdu.Take(5).ToArray();
                    case 16:
                        if (value < 1 || value > 123 || pdu[5] != value * 2)
                            return Error(func, 3);
                        if (address + value > 0x10000)
                            return Error(func, 2);
                        for (int i = 0; i < value; i++)
                            Regs[address + i] = (ushort)(pdu[6 + 2 * i] << 8 | pdu[7 + 2 * i]);
                        _mailbox.Written(address, value);
                        Select(address, value);
                        return pdu.Take(5).ToArray();
                    default:
                        return Error(func, 1);
                }
            }
        }

        private static byte[] Error(byte func, byte code) => new[] { (byte)(func | 0x80), code };
    }

    /// <summary>
    /// The device file system behind the command/status/data registers, served from a folder on disk.
    /// </summary>
    internal class FileMailbox
    {
        private const int CmdArea = 0x5000, CmdLen = 256, StateArea = 0x5100, StateLen = 128, DataArea = 0x5200, DataLen = 1024;
        private const long DiskSize = 16 * 1024 * 1024;
        private static readonly Encoding Cp1251 = Encoding.GetEncoding(1251);

        private readonly ushort[] _regs;
        private readonly string _root;
        private readonly Dictionary<int, FileStream> _files = new Dictionary<int, FileStream>();
        private readonly Random _random = new Random();
        private int _nextDescriptor = 1;
        private int _session;
        private string _password = "АААА";
        private string _current = "";
        private List<string> _listing = new List<string>();
        private int _listed;

        public FileMailbox(ushort[] regs, string root)
        {
            _regs = regs;
            _root = root;
        }

        /// <summary>Called after count registers were written from address.</summary>
        public void Written(int address, int count)
        {
            if (address >= CmdArea + CmdLen || address + count <= CmdArea)
                return;
            Array.Clear(_regs, StateArea, StateLen);
            bool terminated = false;
            for (int i = Math.Max(address, CmdArea); i < Math.Min(address + count, CmdArea + CmdLen); i++)
                terminated |= (_regs[i] & 0xFF) == 0 || (_regs[i] & 0xFF00) == 0;
            if (!terminated)
                return;
            var text = new List<byte>();
            for (int i = 0; i < CmdLen * 2; i++)
            {
                byte b = (byte)(_regs[CmdArea + i / 2] >> (i % 2 * 8));
                if (b == 0)
                    break;
                text.Add(b);
            }
            string command = Cp1251.GetString(text.ToArray());
            int space = command.IndexOf(' ');
            string name = space < 0 ? command : command.Substring(0, space);
            string arg = space < 0 ? "" : command.Substring(space + 1);
            byte[] reply = new byte[0];
            int error;
            try
            {
                error = _root == null ? 3 : Run(name, arg, ref reply);
            }
            catch (FileNotFoundException)
            {
                error = 4;
            }
            catch (DirectoryNotFoundException)
            {
                error = 5;
            }
            catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException || e is OverflowException)
            {
                error = 19;
            }
            catch (IOException)
            {
                error = 7;
            }
            catch (UnauthorizedAccessException)
            {
                error = 7;
            }
            if (error != 0)
                reply = new byte[0];
            Array.Clear(_regs, DataArea, DataLen);
            Program.PutBytes(_regs, DataArea, reply);
            Program.PutBytes(_regs, StateArea, Encoding.ASCII.GetBytes($"{name} {error} 0 0 0 {reply.Length}"));
            Console.WriteLine($"mailbox: {command} -> {error} ({reply.Length} bytes)");
            Console.Out.Flush();
        }

        private int Run(string name, string arg, ref byte[] reply)
        {
            string[] a = arg.Split(';');
            string path;
            int s = _session;
            switch (name)
            {
                case "GETNUMBER":
                    _session = _random.Next(1, 65536);
                    reply = Text(_session.ToString());
                    return 0;
                case "FILEOPEN":
                    if (!PasswordIs(a[0], ref s, _password))
                        return 7;
                    int mode = int.Parse(a[1]);
                    path = Full(a[2]);
                    if (!Directory.Exists(Path.GetDirectoryName(path)))
                        return 5;
                    FileMode fileMode = (mode & 8) != 0 ? FileMode.Create : (mode & 4) != 0 ? FileMode.CreateNew
                        : (mode & 16) != 0 ? FileMode.OpenOrCreate : FileMode.Open;
                    if (fileMode == FileMode.CreateNew && File.Exists(path))
                        return 8;
                    var stream = new FileStream(path, fileMode, (mode & 2) != 0 ? FileAccess.ReadWrite : FileAccess.Read);
                    _files[_nextDescriptor] = stream;
                    reply = Text((_nextDescriptor++).ToString());
                    return 0;
                case "FILEREAD":
                    if (!_files.TryGetValue(int.Parse(a[0]), out stream))
                        return 9;
                    var block = new byte[Math.Min(int.Parse(a[1]), DataLen * 2)];
                    int read = stream.Read(block, 0, block.Length);
                    reply = block.Take(read).ToArray();
                    return 0;
                case "FILEWRITE":
                    if (!_files.TryGetValue(int.Parse(a[0]), out stream))
                        return 9;
                    int len = int.Parse(a[1]);
                    byte[] data = new byte[len];
                    for (int i = 0; i < len; i++)
                        data[i] = (byte)(_regs[DataArea + i / 2] >> (i % 2 * 8));
                    if (a.Length > 2 && Program.Crc(data, len) != int.Parse(a[2]))
                        return 1;
                    stream.Write(data, 0, len);
                    return 0;
                case "FILECLOSE":
                    if (!_files.TryGetValue(int.Parse(a[0]), out stream))
                        return 9;
                    stream.Dispose();
                    _files.Remove(int.Parse(a[0]));
                    return 0;
                case "FILEDEL":
                    if (!PasswordIs(a[0], ref s, _password))
                        return 7;
                    path = Full(a[1]);
                    if (path == _root)
                        return 7;
                    if (Directory.Exists(path))
                    {
                        if (Directory.EnumerateFileSystemEntries(path).Any())
                            return 7;
                        Directory.Delete(path);
                        return 0;
                    }
                    if (!File.Exists(path))
                        return Directory.Exists(Path.GetDirectoryName(path)) ? 4 : 5;
                    File.Delete(path);
                    return 0;
                case "GETDIR":
                    reply = Text("0:\\" + _current);
                    return 0;
                case "SETDIR":
                    path = Full(arg);
                    if (!Directory.Exists(path))
                        return 5;
                    _current = Relative(path);
                    return 0;
                case "CREATEDIR":
                    path = Full(arg);
                    if (Directory.Exists(path) || File.Exists(path))
                        return 8;
                    if (!Directory.Exists(Path.GetDirectoryName(path)))
                        return 5;
                    Directory.CreateDirectory(path);
                    return 0;
                case "GETELEMENTDIR":
                    if (arg.Trim().Length > 0)
                    {
                        path = Full(arg);
                        if (!Directory.Exists(path))
                            return 5;
                        string parent = "0:" + Relative(path);
                        _listing = Directory.GetFileSystemEntries(path).OrderBy(e => e, StringComparer.Ordinal)
                            .Select(e => Entry(e, parent)).ToList();
                        _listed = 0;
                    }
                    if (_listed < _listing.Count)
                        reply = Text(_listing[_listed++]);
                    return 0;
                case "DISKINFO":
                    long used = Directory.GetFiles(_root, "*", SearchOption.AllDirectories)
                        .Sum(f => (new System.IO.FileInfo(f).Length + 1023) / 1024 * 1024);
                    reply = Text(DiskSize + ";" + Math.Max(0, DiskSize - used));
                    return 0;
                case "FORMAT":
                    if (!PasswordIs(arg, ref s, _password))
                        return 7;
                    foreach (FileStream open in _files.Values)
                        open.Dispose();
                    _files.Clear();
                    foreach (string dir in Directory.GetDirectories(_root))
                        Directory.Delete(dir, true);
                    foreach (string file in Directory.GetFiles(_root))
                        File.Delete(file);
                    _current = "";
                    return 0;
                case "NEWPASSWORD":
                    if (!PasswordIs(a[0], ref s, _password))
                        return 7;
                    _password = Cp1251.GetString(Decode(a[1], ref s));
                    return 0;
                default:
                    return 19;
            }
        }

        private static byte[] Text(string text) => Cp1251.GetBytes(text);

        /// <summary>Undoes the password hex of the clients: each byte was shifted by the next number of the session sequence.</summary>
        private static byte[] Decode(string hex, ref int s)
        {
            var bytes = new byte[hex.Length / 2];
            for (int i = 0; i < bytes.Length; i++)
            {
                s = (s * 99 + 53) % 256;
                bytes[i] = (byte)(Convert.ToByte(hex.Substring(2 * i, 2), 16) - s);
            }
            return bytes;
        }

        private static bool PasswordIs(string hex, ref int s, string password) =>
            Decode(hex.Trim(), ref s).SequenceEqual(Cp1251.GetBytes(password));

        /// <summary>A device path as a full path inside the folder: "0:" starts at the root, others at the current directory.</summary>
        private string Full(string devicePath)
        {
            string p = devicePath.Trim();
            var parts = new List<string>();
            if (p.StartsWith("0:"))
                p = p.Substring(2);
            else
                parts.AddRange(_current.Split(new[] { '\\' }, StringSplitOptions.RemoveEmptyEntries));
            foreach (string part in p.Split(new[] { '\\', '/' }, StringSplitOptions.RemoveEmptyEntries))
            {
                if (part == "..")
                {
                    if (parts.Count > 0)
                        parts.RemoveAt(parts.Count - 1);
                }
                else if (part != ".")
                {
                    parts.Add(part);
                }
            }
            return parts.Aggregate(_root, Path.Combine);
        }

        private string Relative(string full) =>
            full.Length > _root.Length ? full.Substring(_root.Length + 1).Replace(Path.DirectorySeparatorChar, '\\') : "";

        private static string Entry(string full, string parent)
        {
            bool isDir = Directory.Exists(full);
            string name = Path.GetFileName(full);
            DateTime t = File.GetLastWriteTime(full);
            int date = (t.Year - 1980) << 9 | t.Month << 5 | t.Day;
            int time = t.Hour << 11 | t.Minute << 5 | t.Second / 2;
            string stem = Path.GetFileNameWithoutExtension(name).ToUpperInvariant();
            string ext = Path.GetExtension(name).TrimStart('.').ToUpperInvariant();
            string shortName = (stem.Length > 8 ? stem.Substring(0, 6) + "~1" : stem)
                + (ext.Length > 0 ? "." + (ext.Length > 3 ? ext.Substring(0, 3) : ext) : "");
            long size = isDir ? 0 : new System.IO.FileInfo(full).Length;
            return $"{name};{(isDir ? 16 : 32)};{size};{date};{time};{shortName.PadRight(13)}{parent}";
        }
    }
}
