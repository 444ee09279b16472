/*
 * Builds a STATUS-MSG frame and feeds its bytes to a fresh RtpFrame in two writes. The frame must
 * complete only after the second write, and its header and body fields must read back. Then one
 * flipped body bit must make the CRC check throw.
 */
using System;
using System.IO;
using Xunit;
using Zalmetix.RTP.Native;
using Zalmetix.RTP.Native.Impl;

namespace EnterpriseApplications.Tests
{
    public class RtpFrameTests
    {
        [Fact]
        public void EncryptedFrameReadInTwoPiecesGivesItsFieldsAndAChangedBodyFailsTheCrc()
        {
            var loader = new RtpMsgFormatLoader();
            string status = "terminal ready, printer ok, reader ok, sam slot 1 present";
            var sent = new RtpFrame(loader, "STATUS-MSG", 7, (byte)0, status);
            byte[] bytes = new byte[sent.Length];
            Array.Copy(sent.MessageBuffer, bytes, bytes.Length);

            var received = new RtpFrame(loader);
            received.Write(new MemoryStream(bytes, 0, 20));
            Assert.False(received.IsComplete);
            received.Write(new MemoryStream(bytes, 20, bytes.Length - 20));
            Assert.True(received.IsComplete);
            Assert.Equal("STATUS-MSG", received.RtpHeader.Definition.Name);
            Assert.Equal(7, received.RtpHeader.SequenceNum);
            Assert.Equal((byte)0, received.GetBodyField<byte>("RESULT-FLD"));
            Assert.Equal(status, received.GetBodyField<string>("STATUS-FLD"));

            // RtpFrameHeader.BaseSize indexes the first byte after the header, so this flips the
            // low bit of the body.
            bytes[RtpFrameHeader.BaseSize] ^= 0x01;
            var ex = Assert.Throws<OperationProtocolException>(() => new RtpFrame(loader).Write(new MemoryStream(bytes)));
            Assert.Contains("Invalid CRC", ex.Message);
        }
    }
}
