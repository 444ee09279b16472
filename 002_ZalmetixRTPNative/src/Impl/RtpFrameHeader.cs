namespace Zalmetix.RTP.Native.Impl
{
    using System;
    using Zalmetix.RTP.Native.Msg;

    /// <summary>
    /// The 12-byte header of an <tt>RtpFrame</tt>: AID, command id, sequence number, flags (key id
    /// in the low 4 bits, 0x40 event, 0x80 table), body length and CRC32. The values are copied
    /// when the header is read, so later changes to the frame bytes do not alter them.
    /// </summary>
    public class RtpFrameHeader
    {
        public const int BaseSize = 12;

        public RtpFrameHeader(IMsgFormatLoader msgFormatLoader, byte[] frame)
        {
            AID = BitConverter.ToUInt16(frame, 0);
            CommandID = frame[2];
            SequenceNum = frame[3];
            KeyID = (byte)(frame[4] & 0x0f);
            if ((frame[4] & 0x40) != 0)
                FrameType = MsgType.EVENT;
            else if ((frame[4] & 0x80) != 0)
                FrameType = MsgType.TABLE;
            else
                FrameType = MsgType.MESSAGE;
            Length = BitConverter.ToUInt16(frame, 6);
            CRC32 = BitConverter.ToUInt32(frame, 8);
            // The loader knows no table definitions, so a table frame has none.
            if (FrameType != MsgType.TABLE)
                Definition = msgFormatLoader.GetMsgDefinitionForMsgId(AID, CommandID, FrameType);
        }

        public ushort AID { get; private set; }
        public byte CommandID { get; private set; }
        public byte SequenceNum { get; private set; }
        public byte KeyID { get; private set; }
        public MsgType FrameType { get; private set; }
        public ushort Length { get; private set; }
        public uint CRC32 { get; private set; }
        public MsgDefinition Definition { get; private set; }
        public bool Valid { get { return Definition != null; } }
    }
}
