using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Text;
using Xunit;
using Zalmetix.RTP.Native;
using static EnterpriseApplications.Tests.TerminalConnection;

namespace EnterpriseApplications.Tests
{
    /// <summary>
    /// The rules the terminal jobs rest on: failing replies, missing replies and frames that do
    /// not fit.
    /// </summary>
    public class RtpTerminalRuleTests
    {
        [Fact]
        public void FailingResultCodeGivesTerminalExceptionAndNoReplyGivesTimeout()
        {
            using (var c = new TerminalConnection())
            {
                c.StandIn.Handle("STATUS-MSG 14");
                var failed = Assert.Throws<OperationTerminalException>(() => c.Terminal.GetStatus());
                Assert.Equal("Terminal Msg : NFC Card invalid", failed.Message);
                Assert.Equal(14, failed.ResultCode);

                c.StandIn.Handle("close");
                Assert.Equal(ConnectEventType.Disconnect, Next(c.ConnectionEvents));
                DateTime start = DateTime.UtcNow;
                Assert.Throws<OperationTimeoutException>(() => c.Terminal.Echo(new byte[] { 1 }));
                Assert.InRange((DateTime.UtcNow - start).TotalSeconds, 0.9, 5);
            }
        }

        [Fact]
        public void FirmwareWithoutHeaderSendsNoBlockAndCancelStopsBeforeTheManifest()
        {
            using (var c = new TerminalConnection())
            {
                string path = Path.GetTempFileName();
                File.WriteAllBytes(path, Encoding.ASCII.GetBytes(new string('X', 3000)));
                var failed = Assert.Throws<Exception>(() => c.Terminal.FirmwareUpgrade(path));
                Assert.IsType<OperationProtocolException>(failed.InnerException);

                File.WriteAllBytes(path, Encoding.ASCII.GetBytes("EFR\x01" + new string('X', 2996)));
                var progress = new BlockingCollection<string>();
                c.Pool.FirmwareProgressEvent += (sender, terminal, message, percent) =>
                {
                    progress.Add(message);
                    c.Terminal.FirmwareCancel();
                };
                var canceled = Assert.Throws<Exception>(() => c.Terminal.FirmwareUpgrade(path));
                Assert.Equal("Firmware upload canceled", canceled.Message);
                Assert.Equal(new[] { "Uploading", "Canceled" }, progress.ToArray());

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
                c.StandIn.Handle("SCAN-CARD-EVT 0 5");
                c.StandIn.Handle("STATUS-MSG 0 still here");
                Assert.Equal("still here", c.Terminal.GetStatus());
                Assert.Empty(fields);
                Assert.Empty(c.ConnectionEvents);
            }
        }
    }
}
