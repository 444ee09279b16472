using System;
using System.Collections.Concurrent;
using System.Net;
using RtpTerminalStandIn;
using Xunit;
using Zalmetix.RTP.Native;
using Zalmetix.RTP.Native.Client;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace EnterpriseApplications.Tests
{
    /// <summary>
    /// A terminal stand-in on a free port of 127.0.0.1, joined to a pool through the adapter as a
    /// program joins them; the handshake is done and its VERSION-CMD taken.
    /// </summary>
    public sealed class TerminalConnection : IDisposable
    {
        public readonly TerminalStandIn StandIn;
        public readonly RtpTerminalPool Pool = new RtpTerminalPool();
        public readonly BlockingCollection<ConnectEventType> ConnectionEvents = new BlockingCollection<ConnectEventType>();
        public readonly ITerminal Terminal;

        public TerminalConnection(string serialNumber = "SN4711")
        {
            StandIn = new TerminalStandIn(0, serialNumber);
            var adapter = new RtpClientAdapter(Pool);
            Pool.ConnectionEvent += (sender, terminal, type) => ConnectionEvents.Add(type);
            adapter.Connect(new IPEndPoint(IPAddress.Loopback, StandIn.Port), 5000);
            Assert.Equal(ConnectEventType.Connect, Next(ConnectionEvents));
            Command("VERSION-CMD");
            Terminal = Pool.GetTerminal(serialNumber);
        }

        public static T Next<T>(BlockingCollection<T> items)
        {
            T item;
            Assert.True(items.TryTake(out item, 5000), "nothing arrived within 5 s");
            return item;
        }

        /// <summary> The next command the stand-in received, which must have this name. </summary>
        public ReceivedCommand Command(string name)
        {
            ReceivedCommand command = Next(StandIn.Received);
            Assert.Equal(name, command.Name);
            return command;
        }

        public static string Hex(byte[] bytes)
        {
            return BitConverter.ToString(bytes).Replace("-", "");
        }

        public void Dispose()
        {
            StandIn.Dispose();
        }
    }
}
