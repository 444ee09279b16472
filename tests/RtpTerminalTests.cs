using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Xunit;
using Zalmetix.RTP.Native;
using static EnterpriseApplications.Tests.TerminalConnection;

namespace EnterpriseApplications.Tests
{
    /// <summary>
    /// The terminal jobs, each through RtpTerminalPool and RtpClientAdapter against the terminal
    /// stand-in over TCP.
    /// </summary>
    public class RtpTerminalTests
    {
        private static byte[] Fill(int length, byte value)
        {
            return Enumerable.Repeat(value, length).ToArray();
        }

        [Fact]
        public void ConnectLearnsTheSerialAndEitherSideCanDisconnect()
        {
            using (var c = new TerminalConnection("SN4711"))
            {
                Assert.Equal("SN4711", c.Terminal.SerialNumber);
                Assert.Null(c.Pool.GetTerminal("SN0000"));
                c.StandIn.Handle("close");
                Assert.Equal(ConnectEventType.Disconnect, Next(c.ConnectionEvents));
                Assert.Null(c.Pool.GetTerminal("SN4711"));
            }
            using (var c = new TerminalConnection("SN4712"))
            {
                c.Terminal.Disconnect(false);
                Assert.Equal(ConnectEventType.Disconnect, Next(c.ConnectionEvents));
                Assert.Null(c.Pool.GetTerminal("SN4712"));
                Assert.Empty(c.StandIn.Received);
            }
            using (var c = new TerminalConnection("SN4713"))
            {
                c.StandIn.Handle("reset");
                Assert.Equal(ConnectEventType.Disconnect, Next(c.ConnectionEvents));
            }
        }

        [Fact]
        public void TerminalInfoAndSettings()
        {
            using (var c = new TerminalConnection())
            {
                ITerminal t = c.Terminal;
                // GetVersion returns the reply text unchanged, and its argument goes out as
                // OPT-FLD.
                Assert.Equal("serialnr=\"SN4711\"", t.GetVersion(2));
                Assert.Equal((byte)2, c.Command("VERSION-CMD").Fields["OPT-FLD"]);
                c.StandIn.Handle("STATUS-MSG 0 idle, paper low");
                Assert.Equal("idle, paper low", t.GetStatus());
                c.Command("STATUS-CMD");
                Assert.Equal(new byte[] { 1, 2, 3 }, t.Echo(new byte[] { 1, 2, 3 }));
                c.Command("ECHO-CMD");

                // SetDateTime and SetTime both send TIME-SET-CMD, and GetDateTime and GetTime both
                // send TIME-GET-CMD; the seconds pass through unchanged as a uint.
                t.SetDateTime(1700000000);
                Assert.Equal(1700000000u, c.Command("TIME-SET-CMD").Fields["TIMESTAMP-FLD"]);
                c.StandIn.Handle("TIME-GET-MSG 0 1800000000");
                Assert.Equal(1800000000u, t.GetDateTime());
                c.Command("TIME-GET-CMD");
                t.SetTime(1700000001);
                Assert.Equal(1700000001u, c.Command("TIME-SET-CMD").Fields["TIMESTAMP-FLD"]);
                c.StandIn.Handle("TIME-GET-MSG 0 1800000001");
                Assert.Equal(1800000001u, t.GetTime());
                c.Command("TIME-GET-CMD");

                c.StandIn.Handle("SETTINGS-GET-MSG 0 <settings aid=\"7\"/>");
                Assert.Equal("<settings aid=\"7\"/>", t.GetSettings(7));
                Assert.Equal(7u, c.Command("SETTINGS-GET-CMD").Fields["AID-FLD"]);
                t.SetSettings("<settings/>");
                Assert.Equal("<settings/>", c.Command("SETTINGS-SET-CMD").Fields["SETTINGS-FLD"]);
                // Restart takes no arguments, yet the request carries fixed FORCE-FLD and TMS-FLD
                // values.
                t.Restart();
                var restart = c.Command("RESTART-CMD");
                Assert.Equal((byte)0x55, restart.Fields["FORCE-FLD"]);
                Assert.Equal((byte)1, restart.Fields["TMS-FLD"]);
            }
        }

        [Fact]
        public void DisplayKeysMenuSoundAndLights()
        {
            using (var c = new TerminalConnection())
            {
                ITerminal t = c.Terminal;
                var menus = new BlockingCollection<string>();
                var keys = new BlockingCollection<TerminalButton>();
                c.Pool.MenuEvent += (sender, terminal, id, entry) => menus.Add(id + "/" + entry);
                c.Pool.KeyEvent += (sender, terminal, button) => keys.Add(button);

                // Display.Retailer goes out as screen 1 and Display.Customer as screen 0, both
                // here and in ClearDisplay.
                t.SetDisplayMessage(Display.Retailer, "Pay here");
                var message = c.Command("SET-MESSAGE-CMD");
                Assert.Equal((byte)1, message.Fields["SCREEN-FLD"]);
                Assert.Equal("Pay here", message.Fields["MESSAGE-FLD"]);

                t.SetDisplayMenu(Display.Customer, new MenuLayout(3, "Coffee", "Tea"));
                // The menu definition is the layout id, the entry count, then each entry in UTF-8
                // ending in a zero byte: 3, 2, Coffee and zero, Tea and zero.
                byte[] menu = new byte[] { 3, 2 }.Concat(Encoding.UTF8.GetBytes("Coffee\0Tea\0")).ToArray();
                Assert.Equal(menu, (byte[])c.Command("SHOW-MENU-CMD").Fields["MENU-DEF-FLD"]);
                // The event's 3 and 1 reach MenuEvent as the id and the entry.
                c.StandIn.Handle("SHOW-MENU-EVT 0 3 1");
                Assert.Equal("3/1", Next(menus));

                t.ClearDisplay(Display.Customer);
                Assert.Equal((byte)0, c.Command("CLR-DISPLAY-CMD").Fields["SCREEN-FLD"]);

                t.EnableKeyEvents();
                Assert.Equal((byte)1, c.Command("KEY-EVENT-CMD").Fields["ENABLED-FLD"]);
                // Two key events are queued but Cancel is expected next, so the event ending in 0
                // must not come out first as a key.
                c.StandIn.Handle("KEY-EVENT-EVT 0 5 0");
                c.StandIn.Handle("KEY-EVENT-EVT 0 14 1");
                Assert.Equal(TerminalButton.Cancel, Next(keys));
                t.DisableKeyEvents();
                Assert.Equal((byte)0, c.Command("KEY-EVENT-CMD").Fields["ENABLED-FLD"]);

                t.PlayBuzzer(new[] { new BuzzerPattern(440, 200) });
                // A count byte comes first, then each value as a little-endian 16-bit number: 440
                // is B8 01 and 200 is C8 00.
                Assert.Equal(new byte[] { 1, 0xB8, 0x01, 0xC8, 0x00 }, (byte[])c.Command("PLAY-BUZ-CMD").Fields["PATTERN-FLD"]);
                t.PlayLeds(new[] { new LedPattern(5, 300), new LedPattern(0, 100) });
                // After the count 2, each LED pattern is one byte and a little-endian 16-bit time:
                // 5 with 300 as 2C 01, and 0 with 100 as 64 00.
                Assert.Equal(new byte[] { 2, 5, 0x2C, 0x01, 0, 100, 0 }, (byte[])c.Command("PLAY-LED-CMD").Fields["PATTERN-FLD"]);
            }
        }

        [Fact]
        public void ContactlessCards()
        {
            using (var c = new TerminalConnection())
            {
                ITerminal t = c.Terminal;
                var fields = new BlockingCollection<Tuple<FieldEventType, NfcCardType, NfcCardInfo>>();
                c.Pool.FieldEvent += (sender, terminal, type, cardType, info) => fields.Add(Tuple.Create(type, cardType, info));

                // ScanCard(true, 5000) sends card type 2 and antenna 1, while the uint overload
                // sends its value as the card type byte.
                t.ScanCard(true, 5000);
                var scan = c.Command("SCAN-CARD-CMD");
                Assert.Equal((byte)2, scan.Fields["CARD-TYPE-FLD"]);
                Assert.Equal((byte)1, scan.Fields["ANTENNA-FLD"]);
                Assert.Equal(5000u, scan.Fields["TIMEOUT-FLD"]);
                t.ScanCard(7u, 100);
                Assert.Equal((byte)7, c.Command("SCAN-CARD-CMD").Fields["CARD-TYPE-FLD"]);

                // SAK, classic flag, 2 bytes, UID length and UID, ATS length and ATS.
                c.StandIn.Handle("SCAN-CARD-EVT 0 1 0 0 08010004" + "04DEADBEEF" + "020578");
                // The scan event becomes an Activated FieldEvent whose info is an NfcTypeACardInfo
                // parsed from the hex that follows.
                var activated = Next(fields);
                Assert.Equal(FieldEventType.Activated, activated.Item1);
                Assert.Equal(NfcCardType.Iso14443A, activated.Item2);
                var typeA = Assert.IsType<NfcTypeACardInfo>(activated.Item3);
                Assert.Equal(0x08, typeA.Sak);
                Assert.True(typeA.MifareClassic);
                Assert.Equal(new byte[] { 0x00, 0x04 }, typeA.ChoosenUid);
                Assert.Equal(new byte[] { 0xDE, 0xAD, 0xBE, 0xEF }, typeA.Uid);
                Assert.Equal(new byte[] { 0x05, 0x78 }, typeA.Ats);

                // SCAN-CARD-EVT2 reports the activation without card details, so the info is null;
                // a lone 11 is read as a timeout with no card type.
                c.StandIn.Handle("SCAN-CARD-EVT2 0 32");
                Assert.Equal(Tuple.Create(FieldEventType.Activated, NfcCardType.Iso14443A, (NfcCardInfo)null), Next(fields));
                c.StandIn.Handle("SCAN-CARD-EVT2 11");
                Assert.Equal(Tuple.Create(FieldEventType.Timeout, NfcCardType.None, (NfcCardInfo)null), Next(fields));

                // 2 bytes, SAK, UID length, 12-byte UID area, ATS length, 255-byte ATS area.
                byte[] infoA = new byte[] { 0x00, 0x44, 0x20, 7 }.Concat(Fill(7, 0x11)).Concat(new byte[5])
                    .Concat(new byte[] { 3 }).Concat(Fill(3, 0x22)).Concat(new byte[252]).ToArray();
                // The UID and ATS areas have fixed sizes, and only as many bytes as each length
                // byte gives come back: 7 of 12 and 3 of 255, in a 272-byte reply.
                c.StandIn.Handle("CARD-INFO-MSG 0 " + Hex(infoA));
                NfcTypeACardInfo cardA = t.GetTypeACardInfo();
                c.Command("CARD-INFO-CMD");
                Assert.Equal(0x20, cardA.Sak);
                Assert.Equal(new byte[] { 0x00, 0x44 }, cardA.ChoosenUid);
                Assert.Equal(Fill(7, 0x11), cardA.Uid);
                Assert.Equal(Fill(3, 0x22), cardA.Ats);

                // 12-byte UID, PUPI length, 256-byte PUPI area.
                byte[] infoB = Fill(12, 0x33).Concat(new byte[] { 4 }).Concat(Fill(4, 0x44)).Concat(new byte[252]).ToArray();
                // All 12 UID bytes come back, but only 4 bytes of the PUPI area as its length byte
                // gives, and the card type is Iso14443B.
                c.StandIn.Handle("CARD-INFO-MSG 0 " + Hex(infoB));
                NfcTypeBCardInfo cardB = t.GetTypeBCardInfo();
                c.Command("CARD-INFO-CMD");
                Assert.Equal(NfcCardType.Iso14443B, cardB.CardType);
                Assert.Equal(Fill(12, 0x33), cardB.Uid);
                Assert.Equal(Fill(4, 0x44), cardB.Pupi);

                c.StandIn.Handle("EX-CARD-APDU-MSG 0 9000");
                Assert.Equal(new byte[] { 0x90, 0x00 }, t.ExchangePICCApdu(new byte[] { 0x00, 0xA4 }));
                Assert.Equal(new byte[] { 0x00, 0xA4 }, (byte[])c.Command("EX-CARD-APDU-CMD").Fields["APDU-FLD"]);
                t.CancelScan();
                c.Command("SCAN-CANCEL-CMD");
            }
        }

        [Fact]
        public void MifareKeysAndBlocks()
        {
            using (var c = new TerminalConnection())
            {
                ITerminal t = c.Terminal;
                // Eight key bytes are given, but KEYS-FLD carries the sector number and six key
                // bytes; true becomes IS-KEYA-FLD 1.
                t.SetMifareSectorKeys(new[] { new MifareSectorKeys(1, Fill(8, 0xFF)) }, true);
                var keys = c.Command("SET-MIFARE-KEYS-CMD");
                Assert.Equal((byte)1, keys.Fields["IS-KEYA-FLD"]);
                Assert.Equal(new byte[] { 1 }.Concat(Fill(6, 0xFF)).ToArray(), (byte[])keys.Fields["KEYS-FLD"]);

                // The reply holds each block as its number byte and 16 data bytes, 34 bytes for
                // blocks 4 and 5, while the request lists only the block numbers.
                byte[] blocks = new byte[] { 4 }.Concat(Fill(16, 0x11)).Concat(new byte[] { 5 }).Concat(Fill(16, 0x22)).ToArray();
                c.StandIn.Handle("READ-MIFARE-MSG 0 " + Hex(blocks));
                MifareBlockData[] read = t.ReadMifareBlocks(new byte[] { 4, 5 });
                Assert.Equal(new byte[] { 4, 5 }, (byte[])c.Command("READ-MIFARE-CMD").Fields["BLOCK-LIST-FLD"]);
                Assert.Equal(2, read.Length);
                Assert.Equal(5, read[1].BlockNumber);
                Assert.Equal(Fill(16, 0x22), read[1].BlockData);

                t.WriteMifareBlocks(new[] { new MifareBlockData(6, Fill(16, 0x33)) });
                // A written block goes out in the same form, its number byte followed by its 16
                // bytes.
                Assert.Equal(new byte[] { 6 }.Concat(Fill(16, 0x33)).ToArray(), (byte[])c.Command("WRITE-MIFARE-CMD").Fields["BLOCK-DATA-FLD"]);
            }
        }

        [Fact]
        public void SamPowerAndApdu()
        {
            using (var c = new TerminalConnection())
            {
                ITerminal t = c.Terminal;
                c.StandIn.Handle("SAM-POWER-ON-MSG 0 3B00");
                // The slot goes out as given, SamSlotVoltage.Fixed_3v as voltage 3, and the
                // answer-to-reset bytes are returned.
                Assert.Equal(new byte[] { 0x3B, 0x00 }, t.PowerOnSAM(2, SamSlotVoltage.Fixed_3v));
                var on = c.Command("SAM-POWER-ON-CMD");
                Assert.Equal((byte)2, on.Fields["SLOT-FLD"]);
                Assert.Equal((byte)3, on.Fields["VOLTAGE-FLD"]);
                c.StandIn.Handle("EX-SAM-APDU-MSG 0 6100");
                Assert.Equal(new byte[] { 0x61, 0x00 }, t.ExchangeSAMApdu(2, new byte[] { 0x00, 0xA4 }));
                Assert.Equal(new byte[] { 0x00, 0xA4 }, (byte[])c.Command("EX-SAM-APDU-CMD").Fields["APDU-FLD"]);
                t.PowerOffSAM(2);
                Assert.Equal((byte)2, c.Command("SAM-POWER-OFF-CMD").Fields["SLOT-FLD"]);
            }
        }

        [Fact]
        public void Payments()
        {
            using (var c = new TerminalConnection())
            {
                ITerminal t = c.Terminal;
                var statuses = new BlockingCollection<PaymentStatusType>();
                c.Pool.PayEvent += (sender, terminal, status) => statuses.Add(status);

                t.DoPayment(250, 30);
                var payment = c.Command("PAYMENT-CMD");
                Assert.Equal(250u, payment.Fields["CENTS-FLD"]);
                Assert.Equal(30u, payment.Fields["TIMEOUT-FLD"]);
                // Payment events carry only a status number, and 17, 19, 21 and 22 come out in
                // order as the four PaymentStatusType values asserted below.
                foreach (int status in new[] { 17, 19, 21, 22 })
                    c.StandIn.Handle("PAYMENT-EVT " + status);
                Assert.Equal(PaymentStatusType.ScanCard, Next(statuses));
                Assert.Equal(PaymentStatusType.CardFound, Next(statuses));
                Assert.Equal(PaymentStatusType.Transaction, Next(statuses));
                Assert.Equal(PaymentStatusType.PaymentSuccess, Next(statuses));

                t.GetBalance(20);
                Assert.Equal(20u, c.Command("BALANCE-CMD").Fields["TIMEOUT-FLD"]);
                t.GetToken(10);
                Assert.Equal(10u, c.Command("TOKEN-CMD").Fields["TIMEOUT-FLD"]);
                t.AbortPayment();
                c.Command("PAYRESET-CMD");

                c.StandIn.Handle("BUFFERINFO-MSG 0 1 2 3 4 5 6");
                // Dates go out as seconds since the Unix epoch: one day after it is 86400 and two
                // days after is 172800.
                BufferInfo info = t.GetBufferInfo(new DateTime(1970, 1, 2), new DateTime(1970, 1, 3));
                var request = c.Command("BUFFERINFO-CMD");
                Assert.Equal(86400u, request.Fields["START-FLD"]);
                Assert.Equal(172800u, request.Fields["END-FLD"]);
                // The six reply numbers fill the amounts and counts in the order buffered, failed,
                // succeeded.
                Assert.Equal(new uint[] { 1, 2, 3, 4, 5, 6 }, new[] { info.AmountBuffered, info.NumberBuffered,
                    info.AmountFailed, info.NumberFailed, info.AmountSucceeded, info.NumberSucceeded });

                c.StandIn.Handle("TRXINFO-MSG 10");
                // Here the leading 10 is the returned status and throws nothing, unlike
                // STATUS-MSG, whose nonzero leading number is a failing result code.
                Assert.Equal(10, t.LastTransactionStatus());
                c.Command("TRXINFO-CMD");
            }
        }

        [Fact]
        public void EmvTransactionsAndTheirEvents()
        {
            using (var c = new TerminalConnection())
            {
                ITerminal t = c.Terminal;
                var emv = new BlockingCollection<string>();
                // Each handler tags its text so one queue shows which pool event fired, with its
                // status and TLV bytes in hex.
                c.Pool.EmvEvent += (sender, terminal, status, tlv) => emv.Add("emv " + status + " " + Hex(tlv));
                c.Pool.EmvIcrEvent += (sender, terminal, status, tlv) => emv.Add("icr " + status + " " + Hex(tlv));
                c.Pool.EmvIcrOnlineEvent += (sender, terminal, tlv) => emv.Add("online " + Hex(tlv));
                c.Pool.EmvDteEvent += (sender, terminal, status, tlv) => emv.Add("dte " + status + " " + Hex(tlv));

                t.EmvTransaction(new byte[] { 0x9F, 0x02 });
                Assert.Equal(new byte[] { 0x9F, 0x02 }, (byte[])c.Command("EMV-TRANSACTION-CMD").Fields["TLV-FLD"]);
                // A 0 on the EMV event becomes Approved and 24 on the ICR event becomes Declined,
                // while the DTE event's 5 comes through as 5.
                c.StandIn.Handle("EMV-TRANSACTION-EVT 0 9F02");
                Assert.Equal("emv Approved 9F02", Next(emv));

                t.EmvIcrTransaction(new byte[] { 0x8A });
                c.Command("EMV-ICR-TRANSACTION-CMD");
                // The online event carries TLV only, and the answer goes back with Declined as
                // ONLINE-RESULT-FLD 2.
                c.StandIn.Handle("EMV-ICR-ONLINE-EVT 0 5F2A");
                Assert.Equal("online 5F2A", Next(emv));
                t.EmvIcrOnlineCmd(EmvIcrOnlineResult.Declined, new byte[] { 0x8A, 0x02 });
                var online = c.Command("EMV-ICR-ONLINE-CMD");
                Assert.Equal((byte)2, online.Fields["ONLINE-RESULT-FLD"]);
                Assert.Equal(new byte[] { 0x8A, 0x02 }, (byte[])online.Fields["TLV-FLD"]);
                c.StandIn.Handle("EMV-ICR-TRANSACTION-EVT 24 8A02");
                Assert.Equal("icr Declined 8A02", Next(emv));

                t.EmvDteTransaction(new byte[] { 0xAA });
                c.Command("EMV-DTE-TRANSACTION-CMD");
                c.StandIn.Handle("EMV-DTE-TRANSACTION-EVT 5 AA");
                Assert.Equal("dte 5 AA", Next(emv));

                t.EmvDataInject(new byte[] { 0xDF, 0x01 });
                Assert.Equal(new byte[] { 0xDF, 0x01 }, (byte[])c.Command("EMV-DATA-INJECT-CMD").Fields["TLV-FLD"]);
                t.EmvCancel();
                c.Command("EMV-CANCEL-CMD");
                t.EmvClearing(3, new byte[] { 0x01 });
                Assert.Equal((byte)3, c.Command("EMV-CLEARING-CMD").Fields["TYPE-FLD"]);
                c.StandIn.Handle("EMV-TORNLOG-MSG 0 DF01");
                Assert.Equal(new byte[] { 0xDF, 0x01 }, t.EmvGetTornLog(1));
                Assert.Equal((byte)1, c.Command("EMV-TORNLOG-CMD").Fields["OPT-FLD"]);
                t.EmvBatch();
                c.Command("EMV-BATCH-CMD");
            }
        }

        [Fact]
        public void FingerprintCaptureGivesTheParsedTemplate()
        {
            using (var c = new TerminalConnection())
            {
                ITerminal t = c.Terminal;
                var templates = new BlockingCollection<FingerPTBIR>();
                c.Pool.FingerPrintEvent += (sender, terminal, result, status, template) => templates.Add(template);

                t.CaptureFinger(1, 5000);
                var capture = c.Command("FINGER-CAPTURE-CMD");
                Assert.Equal((byte)1, capture.Fields["PURPOSE-FLD"]);
                Assert.Equal(5000u, capture.Fields["TIMEOUT-FLD"]);
                // bdb 20, format 1, type 2, width 256, height 512, pitch -1, option 3, 4 extension bytes.
                c.StandIn.Handle("FINGER-CAPTURE-EVT 0 0 14000000" + "0102" + "0001" + "0002" + "FF03" + "04000000" + "AABBCCDD");
                // The template is read little-endian: 14000000 is 20, 0001 is 256 and 0002 is 512,
                // FF is the signed pitch -1, and 04000000 gives four extension bytes.
                FingerPTBIR ptbir = Next(templates);
                Assert.Equal(20, ptbir.Bdb);
                Assert.Equal(256, ptbir.W);
                Assert.Equal(512, ptbir.H);
                Assert.Equal(-1, ptbir.Pitch);
                Assert.Equal(new byte[] { 0xAA, 0xBB, 0xCC, 0xDD }, ptbir.Ext);
                t.CancelFinger();
                c.Command("FINGER-CANCEL-CMD");
            }
        }

        private static string TempFile(byte[] content)
        {
            string path = Path.GetTempFileName();
            File.WriteAllBytes(path, content);
            return path;
        }

        [Fact]
        public void FirmwareUpgradeSendsBlocksThenManifestsAndRestarts()
        {
            using (var c = new TerminalConnection())
            {
                // The image starts with the EFR header that FirmwareUpgrade requires, then 2996
                // more bytes for 3000 in all.
                byte[] image = Encoding.ASCII.GetBytes("EFR\x01").Concat(Enumerable.Range(0, 2996).Select(i => (byte)i)).ToArray();
                string path = TempFile(image);
                var progress = new List<string>();
                c.Pool.FirmwareProgressEvent += (sender, terminal, message, percent) => progress.Add(message + " " + Math.Round(percent));

                c.Terminal.FirmwareUpgrade(path);
                // Blocks hold 1408 bytes, so 3000 bytes go at offsets 0, 1408 and 2816, the last
                // holding 184. Progress is bytes sent over the total: 46.9, 93.9 and 100, rounded
                // to 47, 94 and 100.
                foreach (int offset in new[] { 0, 1408, 2816 })
                {
                    var block = c.Command("FIRMWARE-BLOCK-CMD");
                    Assert.Equal((uint)offset, block.Fields["OFFSET-FLD"]);
                    Assert.Equal(image.Skip(offset).Take(1408).ToArray(), (byte[])block.Fields["DATA-FLD"]);
                }
                // The manifest and a restart follow the last block, with a single Manifesting
                // report at 100.
                c.Command("FIRMWARE-MANIFEST-CMD");
                c.Command("RESTART-CMD");
                Assert.Equal(new[] { "Uploading 47", "Uploading 94", "Uploading 100", "Manifesting 100" }, progress);
                File.Delete(path);
            }
        }

        [Fact]
        public void ConfigUpdateSendsIndexedBlocksThenTheManifest()
        {
            using (var c = new TerminalConnection())
            {
                string path = TempFile(Fill(2000, 0x5A));
                var progress = new List<string>();
                c.Pool.ConfigProgressEvent += (sender, terminal, message, percent) => progress.Add(message + " " + Math.Round(percent));

                // The index 3 goes in every block and in the manifest. 2000 bytes make blocks of
                // 1408 and 592, progress is 70.4 rounded to 70 then 100, and the manifest's
                // SIZE-FLD is 2000.
                c.Terminal.ConfigUpdate(path, 3);
                foreach (int offset in new[] { 0, 1408 })
                {
                    var block = c.Command("CONFIG-BLOCK-CMD");
                    Assert.Equal(3, block.Fields["IDX-FLD"]);
                    Assert.Equal((uint)offset, block.Fields["OFFSET-FLD"]);
                    Assert.Equal(Math.Min(1408, 2000 - offset), ((byte[])block.Fields["DATA-FLD"]).Length);
                }
                var manifest = c.Command("CONFIG-MANIFEST-CMD");
                Assert.Equal(3, manifest.Fields["IDX-FLD"]);
                Assert.Equal(2000u, manifest.Fields["SIZE-FLD"]);
                Assert.Equal(new[] { "Uploading 70", "Uploading 100", "Manifesting 100" }, progress);
                File.Delete(path);
            }
        }

        [Fact]
        public void FileSystemListReadWriteAndMaintenance()
        {
            using (var c = new TerminalConnection())
            {
                ITerminal t = c.Terminal;
                // A listing entry is a zero-ended UTF-8 name and a little-endian 32-bit size, so
                // 32, 1, 0, 0 is 32 + 256 = 288.
                byte[] page1 = Encoding.UTF8.GetBytes("a\0").Concat(new byte[] { 16, 0, 0, 0 })
                    .Concat(Encoding.UTF8.GetBytes("b\0")).Concat(new byte[] { 32, 1, 0, 0 }).ToArray();
                byte[] page2 = Encoding.UTF8.GetBytes("c.txt\0").Concat(new byte[] { 3, 0, 0, 0 }).ToArray();
                // Code 10 on the first page makes GetFsList ask again with OPT-FLD 1 and merge the
                // next page, which ends with code 0.
                c.StandIn.Handle("FS-LIST-MSG 10 " + Hex(page1));
                c.StandIn.Handle("FS-LIST-MSG 0 " + Hex(page2));
                var files = t.GetFsList("/");
                Assert.Equal(new SortedDictionary<string, uint> { { "a", 16 }, { "b", 288 }, { "c.txt", 3 } }, files);
                var list = c.Command("FS-LIST-CMD");
                Assert.Equal((byte)0, list.Fields["OPT-FLD"]);
                Assert.Equal("/", list.Fields["DIRECTORY-FLD"]);
                Assert.Equal((byte)1, c.Command("FS-LIST-CMD").Fields["OPT-FLD"]);

                // The 4000-byte reply reaches the pool over several 1500-byte receives.
                byte[] content = Enumerable.Range(0, 4100).Select(i => (byte)(i * 7)).ToArray();
                // The open reply gives file id 7. Code 10 on 4000 bytes brings a second read at
                // offset 4000, and code 0 on its 100 bytes ends the file before FS-CLOSE-CMD goes
                // out with id 7.
                c.StandIn.Handle("FS-OPEN-MSG 0 7");
                c.StandIn.Handle("FS-READ-MSG 10 " + Hex(content.Take(4000).ToArray()));
                c.StandIn.Handle("FS-READ-MSG 0 " + Hex(content.Skip(4000).ToArray()));
                var read = new MemoryStream();
                t.FsReadFile("log.bin").CopyTo(read);
                Assert.Equal(content, read.ToArray());
                Assert.Equal("log.bin", c.Command("FS-OPEN-CMD").Fields["NAME-FLD"]);
                Assert.Equal(0u, c.Command("FS-READ-CMD").Fields["OFFSET-FLD"]);
                Assert.Equal(4000u, c.Command("FS-READ-CMD").Fields["OFFSET-FLD"]);
                Assert.Equal(7u, c.Command("FS-CLOSE-CMD").Fields["ID-FLD"]);

                byte[] upload = Enumerable.Range(0, 9000).Select(i => (byte)(i * 3)).ToArray();
                c.StandIn.Handle("FS-OPEN-MSG 0 9");
                // The upload opens with the stream length as SIZE-FLD and flags 2. It writes
                // 4000-byte blocks at 0, 4000 and 8000, the last of 1000 bytes, all under id 9
                // from the open reply, then closes that id.
                t.FsWriteFile(new MemoryStream(upload), "dest.bin");
                var open = c.Command("FS-OPEN-CMD");
                Assert.Equal(9000u, open.Fields["SIZE-FLD"]);
                Assert.Equal(2u, open.Fields["FLAGS-FLD"]);
                Assert.Equal("dest.bin", open.Fields["NAME-FLD"]);
                foreach (int offset in new[] { 0, 4000, 8000 })
                {
                    var write = c.Command("FS-WRITE-CMD");
                    Assert.Equal(9u, write.Fields["ID-FLD"]);
                    Assert.Equal((uint)offset, write.Fields["OFFSET-FLD"]);
                    Assert.Equal(upload.Skip(offset).Take(4000).ToArray(), (byte[])write.Fields["DATA-FLD"]);
                }
                Assert.Equal(9u, c.Command("FS-CLOSE-CMD").Fields["ID-FLD"]);

                t.FsDelete("old.bin");
                Assert.Equal("old.bin", c.Command("FS-DELETE-CMD").Fields["NAME-FLD"]);
                t.FsFormat();
                c.Command("FS-FORMAT-CMD");
                t.FsReload(2);
                Assert.Equal((byte)2, c.Command("FS-RELOAD-CMD").Fields["INDEX-FLD"]);
            }
        }

        [Fact]
        public void DataAndLogs()
        {
            using (var c = new TerminalConnection())
            {
                ITerminal t = c.Terminal;
                // The two data replies join in order into one string. Three requests go out, the
                // first with the DEX header and the later ones with an empty header.
                c.StandIn.Handle("EVADTS-DATA-GET-MSG 0 " + Hex(Encoding.ASCII.GetBytes("ID1*A")));
                c.StandIn.Handle("EVADTS-DATA-GET-MSG 0 " + Hex(Encoding.ASCII.GetBytes("*B")));
                Assert.Equal("ID1*A*B", t.GetDTSdata("DXS*1"));
                Assert.Equal("DXS*1", c.Command("EVADTS-DATA-GET-CMD").Fields["DEXHEADER-FLD"]);
                Assert.Equal("", c.Command("EVADTS-DATA-GET-CMD").Fields["DEXHEADER-FLD"]);
                Assert.Equal("", c.Command("EVADTS-DATA-GET-CMD").Fields["DEXHEADER-FLD"]);

                t.CleanFlashLog();
                c.Command("FLASH-CLEAR-LOG-CMD");
                c.StandIn.Handle("FLASH-GET-LOG-MSG 0 boot ok");
                // GetFlashLog's second argument is sent as LENGTH-FLD.
                Assert.Equal("boot ok", t.GetFlashLog(10, 20));
                Assert.Equal(20, c.Command("FLASH-GET-LOG-CMD").Fields["LENGTH-FLD"]);
                c.StandIn.Handle("FLASH-GET-LOGCFG-MSG 0 <log level=\"2\"/>");
                Assert.Equal("<log level=\"2\"/>", t.GetFlashConfigLog());
                c.Command("FLASH-GET-LOGCFG-CMD");
                t.SetFlashConfigLog("<log/>");
                Assert.Equal("<log/>", c.Command("FLASH-SET-LOGCFG-CMD").Fields["DATA-FLD"]);

                t.SetTlvData(5, new byte[] { 1, 2 });
                var setTlv = c.Command("SET_TLV-CMD");
                Assert.Equal(5u, setTlv.Fields["TYPE-FLD"]);
                Assert.Equal(new byte[] { 1, 2 }, (byte[])setTlv.Fields["DATA-FLD"]);
                c.StandIn.Handle("GET_TLV-MSG 0 0A0B");
                Assert.Equal(new byte[] { 0x0A, 0x0B }, t.GetTlvData(5));
                c.Command("GET_TLV-CMD");
                c.StandIn.Handle("EVENT-READ-MSG 0 EE");
                Assert.Equal(new byte[] { 0xEE }, t.GetEventData());
                c.Command("EVENT-READ-CMD");
                t.DiscardEventData(true);
                Assert.Equal((byte)1, c.Command("EVENT-DISCARD-CMD").Fields["DATA-FLD"]);

                c.StandIn.Handle("READ-EEPROM-MSG 0 ABCD");
                Assert.Equal(new byte[] { 0xAB, 0xCD }, t.ReadEeprom(16, 2));
                Assert.Equal(16u, c.Command("READ-EEPROM-CMD").Fields["OFFSET-FLD"]);
                // ReadEeprom returns the reply bytes for offset 16, and WriteEeprom sends its
                // bytes unchanged as DATA-FLD.
                t.WriteEeprom(16, 2, new byte[] { 0xAB, 0xCD });
                Assert.Equal(new byte[] { 0xAB, 0xCD }, (byte[])c.Command("WRITE-EEPROM-CMD").Fields["DATA-FLD"]);
                c.StandIn.Handle("PVP-READ-FILE-MSG 0 01020304");
                Assert.Equal(new byte[] { 1, 2, 3, 4 }, t.PvpReadFile(3, 0, 4));
                // PvpReadFile's first argument goes out as FILE-ADDR.
                Assert.Equal(3u, c.Command("PVP-READ-FILE-CMD").Fields["FILE-ADDR"]);
            }
        }

        [Fact]
        public void Diagnostics()
        {
            using (var c = new TerminalConnection())
            {
                ITerminal t = c.Terminal;
                // Antenna.Retailer and, below, Display.Retailer both go out as 1.
                t.TestNFC(Antenna.Retailer);
                Assert.Equal((byte)1, c.Command("TESTNFC-CMD").Fields["ANTENNA-FLD"]);
                t.SetLcdTest(Display.Retailer, 7);
                var lcd = c.Command("SET-LCDTEST-CMD");
                Assert.Equal((byte)1, lcd.Fields["DISPLAY-FLD"]);
                Assert.Equal((byte)7, lcd.Fields["PATTERN-FLD"]);
                t.MaxQTest();
                c.Command("MAXQ-CMD");
                t.ExtSocketTest();
                c.Command("EXTSOCKET-CMD");
                t.ExtFlashTest();
                c.Command("EXTFLASHTEST-CMD");
                t.MDBTest();
                c.Command("MDBTEST-CMD");
                t.LoadTest(1, 2, 3, 4, 5);
                var load = c.Command("LOAD-TEST-CMD");
                // The fields are compared in order, so LoadTest's five arguments must go out as
                // one byte followed by four uints.
                Assert.Equal(new object[] { (byte)1, 2u, 3u, 4u, 5u }, load.Fields.Values.ToArray());
                t.EnableSingleTestTxn(42);
                Assert.Equal(42u, c.Command("TST_SINGLE_TXN-CMD").Fields["HID-FLD"]);
            }
        }

        [Fact]
        public void HeartBeatRaisesItsEventAndRefreshesTheSerial()
        {
            using (var c = new TerminalConnection())
            {
                var beats = new BlockingCollection<ITerminal>();
                c.Pool.HeartBeatEvent += (sender, terminal) => beats.Add(terminal);
                // The heart-beat event carries a serial: HeartBeatEvent gets the same terminal
                // object, which then reports the new serial and is found under it in the pool.
                c.StandIn.Handle("HEART-BEAT-EVT 0 SN9999");
                Assert.Same(c.Terminal, Next(beats));
                Assert.Equal("SN9999", c.Terminal.SerialNumber);
                Assert.Same(c.Terminal, c.Pool.GetTerminal("SN9999"));
            }
        }

        [Fact]
        public void DisconnectWithPauseSendsCloudPauseFirstAndStaysWhenItFails()
        {
            using (var c = new TerminalConnection())
            {
                // A nonzero code on the pause reply makes Disconnect(true) throw and keeps the
                // connection, so a status call still works. The second try sends the pause again,
                // and this time the connection goes.
                c.StandIn.Handle("CLOUD-PAUSE-MSG 1");
                Assert.Throws<OperationTerminalException>(() => c.Terminal.Disconnect(true));
                c.Command("CLOUD-PAUSE-CMD");
                c.Terminal.GetStatus();
                c.Command("STATUS-CMD");

                c.Terminal.Disconnect(true);
                c.Command("CLOUD-PAUSE-CMD");
                Assert.Equal(ConnectEventType.Disconnect, Next(c.ConnectionEvents));
            }
        }
    }
}
