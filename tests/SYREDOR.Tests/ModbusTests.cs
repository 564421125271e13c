using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Net.Sockets;
using System.Threading;
using System.Windows.Forms;
using SYREDOR.MBServer;
using Unicon.Common.Connection;
using Unicon.Common.Connection.Queries;
using Xunit;

namespace SYREDOR.Tests
{
    public class ModbusTests
    {
        /// <summary>Connects the way DeviceManager does: a socket handed to a new Modbus.</summary>
        private static Modbus Connect(int port, ModbusType type)
        {
            var socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp) { ReceiveTimeout = 500 };
            socket.Connect("127.0.0.1", port);
            var mb = new Modbus();
            mb.SetNetworkConnection(socket, type);
            return mb;
        }

        /// <summary>Queues the query and returns it as CompleteExchange hands it back (null after 15 s).</summary>
        private static Query Exchange(Modbus mb, Query query)
        {
            var done = new BlockingCollection<Query>();
            CompleteExchangeHandler handler = (sender, q) =>
            {
                if (q.name == query.name)
                    done.Add(q);
            };
            mb.CompleteExchange += handler;
            mb.AddQuery(query);
            done.TryTake(out Query result, 15000);
            mb.CompleteExchange -= handler;
            return result;
        }

        [Theory]
        [InlineData(ModbusType.ModbusTcp)]
        [InlineData(ModbusType.ModbusOnTcp)]
        public void WrittenWordsReadBackOverTcp(ModbusType type)
        {
            using (var dev = StandIn.Start("device.map"))
            {
                Modbus mb = Connect(dev.Port, type);
                ushort[] words = { 0x1234, 0xABCD, 7 };
                Query write = Exchange(mb, new Query { name = "write", device = 1, func = 16, dataStart = 0x300, writeBuffer = words });
                Query read = Exchange(mb, new Query { name = "read", device = 1, func = 4, dataStart = 0x300, globalSize = 3 });
                Assert.Equal(0ul, write.fail);
                Assert.Equal(0ul, read.fail);
                Assert.Equal(words, read.readBuffer.TOWORDS(true));
                mb.Dispose();
            }
        }

        [Fact]
        public void StoppedDeviceGivesFailedQuery()
        {
            Modbus mb;
            using (var dev = StandIn.Start("device.map"))
                mb = Connect(dev.Port, ModbusType.ModbusTcp);
            // The lost link is reported in a message box on the exchange thread (Mono's MessageBoxForm); close it as a user would.
            var stop = new ManualResetEvent(false);
            new Thread(() =>
            {
                while (!stop.WaitOne(200))
                {
                    try
                    {
                        foreach (Form form in Application.OpenForms.Cast<Form>().Where(f => f.GetType().Name == "MessageBoxForm").ToArray())
                            form.BeginInvoke((Action)form.Close);
                    }
                    catch (InvalidOperationException)
                    {
                    }
                }
            }) { IsBackground = true }.Start();
            Query read = Exchange(mb, new Query { name = "read", device = 1, func = 4, dataStart = 0x500, globalSize = 16 });
            stop.Set();
            Assert.NotNull(read);
            Assert.True(read.fail > 0);
            Assert.True(read.error);
        }
    }
}
