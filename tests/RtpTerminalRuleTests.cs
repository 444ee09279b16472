/*
 * Tests the client's failure paths over loopback TCP: refused and stalled connects, failing and
 * absent replies, a connection closed by the terminal, firmware uploads that fail or are canceled,
 * a short Mifare reply and an event with an unlisted card type. Most tests open a
 * TerminalConnection, script replies with StandIn.Handle and read back what was sent with Command.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Xunit;
using Zalmetix.RTP.Native;
using Zalmetix.RTP.Native.Client;
using static EnterpriseApplications.Tests.TerminalConnection;

namespace EnterpriseApplications.Tests
{
    /// <summary>
    /// The rules the terminal jobs rest on: failing connects, failing replies, missing replies and
    /// frames that do not fit.
    /// </summary>
    public class RtpTerminalRuleTests
    {
        [Fact]
        public void RefusedConnectFailsAtOnceAndAnotherAdaptersConnectLeavesAPendingOneWaiting()
        {
            // Stopping a listener bound to port 0 leaves a loopback endpoint nobody listens on, so
            // the connect is refused and must not wait out its 5000 ms.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var endPoint = (IPEndPoint)listener.LocalEndpoint;
            listener.Stop();
            DateTime start = DateTime.UtcNow;
            // Connect throws a plain Exception with the SocketException as its inner exception.
            var refused = Assert.Throws<Exception>(() => new RtpClientAdapter(new RtpTerminalPool()).Connect(endPoint, 5000));
            Assert.IsType<SocketException>(refused.InnerException);
            Assert.InRange((DateTime.UtcNow - start).TotalSeconds, 0, 1);

            // A listener that accepts nothing answers no more connects once its backlog is full.
            var fillers = new List<Socket>();
            using (var full = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp))
            {
                full.Bind(new IPEndPoint(IPAddress.Loopback, 0));
                full.Listen(0);
                // With a backlog of zero and nothing accepted, the loop stops at the first connect
                // not done within 300 ms, so later connects stall.
                do
                    fillers.Add(new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp));
                while (fillers.Last().BeginConnect(full.LocalEndPoint, null, null).AsyncWaitHandle.WaitOne(300));

                var pending = Task.Factory.StartNew(() => Record.Exception(() =>
                    new RtpClientAdapter(new RtpTerminalPool()).Connect((IPEndPoint)full.LocalEndPoint, 2000)), TaskCreationOptions.LongRunning);
                // The pause lets the stalled connect start first; TerminalConnection's own connect
                // must not end it early, so it still fails with its own timeout.
                Thread.Sleep(300);
                using (new TerminalConnection())
                    Assert.True(pending.Wait(5000));
                Assert.Equal("Timeout waiting for connection", pending.Result?.Message);
                fillers.ForEach(filler => filler.Close());
            }
        }

        [Fact]
        public void FailingResultCodeGivesTerminalExceptionNoReplyGivesTimeoutAndAClosedConnectionFailsAtOnce()
        {
            using (var c = new TerminalConnection())
            {
                // A leading 14 is the result code, so GetStatus throws OperationTerminalException
                // carrying 14.
                c.StandIn.Handle("STATUS-MSG 14");
                var failed = Assert.Throws<OperationTerminalException>(() => c.Terminal.GetStatus());
                Assert.Equal("Terminal Msg : NFC Card invalid", failed.Message);
                Assert.Equal(14, failed.ResultCode);

                // No echo reply is queued, so the call ends by timeout after at least 0.9 s; each
                // later echo must return its own byte, so a misrouted reply would fail.
                c.StandIn.Handle("skip ECHO-MSG");
                DateTime start = DateTime.UtcNow;
                Assert.Throws<OperationTimeoutException>(() => c.Terminal.Echo(new byte[] { 1 }));
                Assert.InRange((DateTime.UtcNow - start).TotalSeconds, 0.9, 5);

                // The 256th command after the unanswered one reuses its sequence number.
                for (int i = 0; i < 256; i++)
                    Assert.Equal(new[] { (byte)i }, c.Terminal.Echo(new[] { (byte)i }));

                c.StandIn.Handle("close");
                Assert.Equal(ConnectEventType.Disconnect, Next(c.ConnectionEvents));
                start = DateTime.UtcNow;
                // Once the Disconnect event is seen, a send fails within half a second with an
                // error that is not a timeout.
                Exception sendFailure = Record.Exception(() => c.Terminal.Echo(new byte[] { 1 }));
                Assert.NotNull(sendFailure);
                Assert.IsNotType<OperationTimeoutException>(sendFailure);
                Assert.InRange((DateTime.UtcNow - start).TotalSeconds, 0, 0.5);
            }
        }

        [Fact]
        public void FirmwareWithoutHeaderSendsNoBlockAndCancelStopsBeforeTheManifest()
        {
            using (var c = new TerminalConnection())
            {
                string path = Path.GetTempFileName();
                File.WriteAllBytes(path, Encoding.ASCII.GetBytes(new string('X', 3000)));
                // This image of 3000 X bytes lacks the EFR header, so the upload throws Exception
                // wrapping an OperationProtocolException.
                var failed = Assert.Throws<Exception>(() => c.Terminal.FirmwareUpgrade(path));
                Assert.IsType<OperationProtocolException>(failed.InnerException);

                File.WriteAllBytes(path, Encoding.ASCII.GetBytes("EFR\x01" + new string('X', 2996)));
                var progress = new BlockingCollection<string>();
                // Cancelling on the first progress report stops the upload after one block, so
                // progress ends with Canceled.
                c.Pool.FirmwareProgressEvent += (sender, terminal, message, percent) =>
                {
                    progress.Add(message);
                    c.Terminal.FirmwareCancel();
                };
                var canceled = Assert.Throws<Exception>(() => c.Terminal.FirmwareUpgrade(path));
                Assert.Equal("Firmware upload canceled", canceled.Message);
                Assert.Equal(new[] { "Uploading", "Canceled" }, progress.ToArray());

                // The first recorded command is that single block and the next is the status
                // request, so the failed upload sent nothing and the canceled one sent no
                // manifest.
                c.Command("FIRMWARE-BLOCK-CMD");
                c.Terminal.GetStatus();
                c.Command("STATUS-CMD");
                File.Delete(path);
            }
        }

        [Fact]
        public void MifareReplyOfTheWrongLengthThrows()
        {
            using (var c = new TerminalConnection())
            {
                // Each block takes a number byte plus 16 data bytes, so two blocks need 34 bytes
                // and these 17 make the parse throw.
                c.StandIn.Handle("READ-MIFARE-MSG 0 " + Hex(new byte[17]));
                Assert.Throws<OperationProtocolException>(() => c.Terminal.ReadMifareBlocks(new byte[] { 4, 5 }));
            }
        }

        [Fact]
        public void EventWithAnUnknownCardTypeIsDroppedAndTheConnectionStays()
        {
            using (var c = new TerminalConnection())
            {
                var fields = new BlockingCollection<NfcCardType>();
                c.Pool.FieldEvent += (sender, terminal, type, cardType, info) => fields.Add(cardType);
                // Card type 5 raises neither a FieldEvent nor a connection event, and the next
                // status reply is still read.
                c.StandIn.Handle("SCAN-CARD-EVT 0 5");
                c.StandIn.Handle("STATUS-MSG 0 still here");
                Assert.Equal("still here", c.Terminal.GetStatus());
                Assert.Empty(fields);
                Assert.Empty(c.ConnectionEvents);
            }
        }
    }
}
