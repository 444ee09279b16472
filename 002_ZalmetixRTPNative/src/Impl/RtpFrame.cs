/*
 * Builds outgoing RTP frames from a message definition and field values, and assembles incoming
 * frames from a stream piece by piece. Outgoing frames are written with a BinaryWriter as a header
 * (flags byte at offset 4, 16-bit body length at 6, CRC-32 at 8) followed by the field encodings,
 * then CRC-protected and, depending on the key ID, AES-encrypted. Incoming frames are fed through
 * repeated Write calls until IsComplete: the header is parsed first to learn the body length, then
 * the whole frame is decrypted, CRC-checked and decoded into BodyFields. Both directions share the
 * static key table, indexed by the low nibble of the flags byte, where 0x0f means the body is not
 * encrypted.
 */
namespace Zalmetix.RTP.Native.Impl
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Security.Cryptography;
    using System.Text;
    using Zalmetix.RTP.Native.Msg;
    using Zalmetix.RTP.Native.Utils;


    /// <summary>
    /// Represents <tt>RtpFrame</tt>, the intermediate unit of data transfer over 
    /// the RTP network.  
    /// An <tt>RtpFrame</tt> consists of the header <tt>RtpFrameHeader</tt> and a 
    /// <tt>body</tt>.
    /// </summary>
    /// <seealso cref="RtpFrameHeader">
    /// </seealso>
    public class RtpFrame
    {
        /// <summary>
        /// Offset of the flags byte in the header; its low nibble is the key ID, and
        /// buildFrameFromFields sets 0x80 for TABLE and 0x40 for EVENT messages.
        /// </summary>
        private const uint MSG_FLAG_FIELD_IDX = 4;
        /// <summary>
        /// Offset of the little-endian 16-bit body length; the CRC-32 follows at offset 8.
        /// </summary>
        private const uint MSG_LENGTH_FIELD_IDX = 6;

        private readonly IMsgFormatLoader msgFormatLoader;


        /// <summary> The raw bytes of this frame.</summary>
        private byte[] frameBytes = new byte[5132];
        /// <summary>
        /// Count of valid bytes in frameBytes, whose capacity is 5132. During Write it is how far
        /// the incoming frame has been filled; after building it is the full length of the
        /// encrypted frame. Length returns it.
        /// </summary>
        private int frameBytesWritePos = 0;

        /// <summary>
        /// Body values keyed by field name, filled once by buildFrameFromFields or by the last step
        /// of Write.
        /// </summary>
        private readonly Dictionary<string, object> msgFieldValues =
            new Dictionary<string, object>();
        /// <summary>
        /// Set only after a frame has been fully built, or fully read, decrypted and checked; Write
        /// rejects further input after that.
        /// </summary>
        private bool isComplete = false;
        private RtpFrameHeader rtpFrameHeader;
        public RtpFrame()
        {
            //Nothing more
        }

        /// <summary>
        /// Constructs an empty frame that is filled by reading from a stream.
        /// </summary> 
        public RtpFrame(IMsgFormatLoader msgFormatLoader)
        {
            this.msgFormatLoader = msgFormatLoader;
        }


        /// <summary> 
        /// Constructs a new local RtpFrame out of the message 
        /// definition named <CODE>msgName</CODE>.
        /// </summary>
        /// <param name="msgName">            - the message identifyer 
        /// </param>
        /// <param name="sequenceNum">        - the RTP Sequence number to use
        /// </param>
        /// <param name="fieldValues">        - the values of the message fields
        /// </param>
        /// <exception cref="OperationProtocolException">When no definition of 
        /// <CODE>msgName</CODE> exists.
        /// </exception>
        public RtpFrame(IMsgFormatLoader msgFormatLoader, string msgName, byte sequenceNum, params Object[] fieldValues)
        {
            this.msgFormatLoader = msgFormatLoader;
            // A null lookup result is turned into an OperationProtocolException below.
            MsgDefinition msgFormat = msgFormatLoader.GetMsgDefinitionForMsgName(msgName);

            if (msgFormat != null)
            {
                buildFrameFromFields(msgFormat, sequenceNum, fieldValues);
            }
            else
            {
                throw new OperationProtocolException("No message named \"" + msgName + "\" in factory.");
            }
        }

        /// <summary> 
        /// Constructs a new local RtpFrame out of arguments
        /// </summary>
        public RtpFrame(IMsgFormatLoader msgFormatLoader, MsgDefinition msgFormat, byte sequenceNum, Object[] fieldValues)
        {
            this.msgFormatLoader = msgFormatLoader;
            buildFrameFromFields(msgFormat, sequenceNum, fieldValues);
        }

        public RtpFrameHeader RtpHeader
        {
            get
            {
                return rtpFrameHeader;
            }
        }

        /// <summary>
        /// Gets the fields that represent the
        /// mesage part (non-header part) of this <tt>RtpFrame</tt>.
        /// </summary>
        public Dictionary<string, object> BodyFields
        {
            get { return msgFieldValues; }
        }

        /// <summary>
        /// Gets the value of field <tt>fieldName</tt> in this <tt>RtpFrame</tt>.
        /// </summary>
        public object GetBodyField(string fieldName)
        {
            try
            {
                // The indexer throws KeyNotFoundException for an absent name, which is rethrown as
                // OperationProtocolException.
                return msgFieldValues[fieldName];
            }
            catch (KeyNotFoundException)
            {
                throw new OperationProtocolException("No field named \"" + fieldName + "\"");
            }
        }


        /// <summary>
        /// Gets the field <tt>fieldName</tt> in this <tt>RtpFrame</tt> as
        /// a value of type <tt>T</tt>.
        /// </summary>

        public T GetBodyField<T>(String fieldName)
        {
            Object val = GetBodyField(fieldName);
            // The is test fails for null, so a field stored as null throws here even when T is a
            // reference type; a boxed int requested as long also throws, since no conversion is
            // attempted.
            if (val is T)
            {
                return (T)val;
            }
            else
            {
                throw new OperationProtocolException("Field \"" + fieldName + "\" is not of correct type.");
            }
        }

        public override String ToString()
        {
            var sb = new StringBuilder();
            sb.Append("AID \t: ").Append(RtpHeader.AID).Append("\n");
            sb.Append("CMD ID \t: ").Append(RtpHeader.CommandID).Append("\n");
            sb.Append("SEQ \t: ").Append(RtpHeader.SequenceNum).Append("\n");
            sb.Append("KEY ID \t: ").Append(RtpHeader.KeyID).Append("\n");
            // Body fields are listed in definition order; a field whose lookup or formatting fails
            // prints the error message in place of its value, and the remaining fields are still
            // listed.
            foreach (MsgField field in RtpHeader.Definition.Fields)
            {
                sb.Append(field.Name).Append(":");
                try
                {
                    sb.Append(field.Decoder.asString(GetBodyField(field.Name)));
                }
                catch (OperationProtocolException ex)
                {
                    sb.Append("Failed to convert : " + ex.Message);
                }
                sb.Append("\n");
            }

            return sb.ToString();
        }

        public object Header { get { return rtpFrameHeader; } }
        public bool IsComplete { get { return isComplete; } }
        public long Length { get { return frameBytesWritePos; } }
        public byte[] MessageBuffer { get { return frameBytes; } }

        /// <summary>
        /// Each call does at most one Read per phase, so a caller keeps calling Write until
        /// IsComplete is true; a Read that returns 0 simply leaves the frame incomplete.
        /// </summary>
        public void Write(Stream stream)
        {
            if (IsComplete)
                throw new InvalidOperationException("Cannot write to completed frame");

            if (Header == null)
            {
                // Phase one: collect the fixed-size header, possibly across several calls.
                if (frameBytesWritePos < RtpFrameHeader.BaseSize)
                {
                    frameBytesWritePos += stream.Read(frameBytes, frameBytesWritePos, RtpFrameHeader.BaseSize - frameBytesWritePos);
                }
                if (frameBytesWritePos >= RtpFrameHeader.BaseSize)
                {
                    // This first header is parsed while the body is still encrypted; only its
                    // Length, the body size as sent, is needed to know how many more bytes to
                    // read.
                    rtpFrameHeader = new RtpFrameHeader(msgFormatLoader, frameBytes);
                }
            }

            if (Header != null)
            {
                // Rejects lengths the 5132-byte buffer cannot hold, for example a header Length of
                // 6000.
                if (RtpFrameHeader.BaseSize + rtpFrameHeader.Length > frameBytes.Length)
                    throw new OperationProtocolException("Frame length " + rtpFrameHeader.Length + " does not fit the frame buffer");
                if (frameBytesWritePos < RtpFrameHeader.BaseSize + rtpFrameHeader.Length)
                    frameBytesWritePos += stream.Read(frameBytes, frameBytesWritePos, RtpFrameHeader.BaseSize + rtpFrameHeader.Length - frameBytesWritePos);

                // The exact frame length has arrived, so the frame can be decrypted and checked.
                if (frameBytesWritePos == RtpFrameHeader.BaseSize + rtpFrameHeader.Length)
                {
                    byte[] decryptedFrame = decryptFrame(frameBytes, 0, frameBytesWritePos);
                    // The header is parsed again from the decrypted copy, whose length field now
                    // holds the plaintext body length that bounds the body reader below.
                    rtpFrameHeader = new RtpFrameHeader(msgFormatLoader, decryptedFrame);
                    // The CRC bytes at offsets 8 to 11 are set to 0xff, the value
                    // buildFrameFromFields has there when it computes the checksum, so both sides
                    // checksum the same bytes.
                    decryptedFrame[8] = 0xff;
                    decryptedFrame[9] = 0xff;
                    decryptedFrame[10] = 0xff;
                    decryptedFrame[11] = 0xff;
                    uint crc = ~Crc32.Compute(decryptedFrame, 0, decryptedFrame.Length);
                    if (rtpFrameHeader.CRC32 != crc)
                        throw new OperationProtocolException("Invalid CRC in frame. Expected " + crc + " received " + rtpFrameHeader.CRC32);


                    // Checked only after the CRC has matched.
                    if (!rtpFrameHeader.Valid)
                    {
                        throw new OperationProtocolException("Invalid header data. Probably an unknown command");
                    }

                    try
                    {
                        var binaryReader = new BinaryReader(new MemoryStream(decryptedFrame, RtpFrameHeader.BaseSize, rtpFrameHeader.Length));

                        // Fields are decoded in definition order; the first field whose decoder
                        // throws ends decoding, the fields decoded before it stay in BodyFields,
                        // and the frame is still marked complete.
                        foreach (MsgField field in rtpFrameHeader.Definition.Fields)
                        {
                            try
                            {
                                object val = field.Decoder.decode(binaryReader);
                                msgFieldValues.Add(field.Name, val);
                            }
                            catch (Exception)
                            {
                                break;
                            }
                        }
                    }
                    catch (IOException ex)
                    {
                        throw new OperationProtocolException("Failed to read field from message.", ex);
                    }


                    isComplete = true;
                }
                else if (frameBytesWritePos > RtpFrameHeader.BaseSize + rtpFrameHeader.Length)
                {
                    // Each Read is capped at the remaining byte count, so this branch is reached
                    // only if a stream returns more than it was asked for.
                    throw new OperationProtocolException("Read more bytes from input stream than required!");
                }
            }
        }

        /// <summary>
        /// 16-byte AES keys indexed by key IDs 0 to 0x0e; 0x0f has no entry because that ID marks
        /// an unencrypted frame.
        /// </summary>
        static byte[][] Keys = {
            new byte[16], //0 (key placeholder)
            new byte[16], //1 (key placeholder)
            new byte[16], //2 (key placeholder)
            new byte[16], //3 (key placeholder)
            new byte[16], //4 (key placeholder)
            new byte[16], //5 (key placeholder)
            new byte[16], //6 (key placeholder)
            new byte[16], //7 (key placeholder)
            new byte[16], //8 (key placeholder)
            new byte[16], //9 (key placeholder)
            new byte[16], //a (key placeholder)
            new byte[16], //b (key placeholder)
            new byte[16], //c (key placeholder)
            new byte[16], //d (key placeholder)
            new byte[16], //e (key placeholder)
        };

        /// <summary>
        /// Returns a plain copy when the key ID is 0x0f, otherwise encrypts everything after the
        /// header. The length bytes of frameBuffer are first set to 0xff, so the IV is the first 8
        /// header bytes, with that change, written twice; decryptFrame rebuilds the IV the same
        /// way. With the Aes.Create defaults, CBC and PKCS7 padding, a 20-byte body becomes 32
        /// bytes and the returned header's length field is rewritten to 32.
        /// </summary>
        static byte[] encryptFrame(byte[] frameBuffer, int offset, int length)
        {
            byte keyID = (byte)(frameBuffer[MSG_FLAG_FIELD_IDX] & 0x0f);
            byte[] retArr;
            if (keyID != 0x0f)
            {
                frameBuffer[offset + MSG_LENGTH_FIELD_IDX + 0] = 0xff;
                frameBuffer[offset + MSG_LENGTH_FIELD_IDX + 1] = 0xff;
                var IV = new byte[16];
                Buffer.BlockCopy(frameBuffer, offset, IV, 0, 8);
                Buffer.BlockCopy(frameBuffer, offset, IV, 8, 8);
                if (keyID >= Keys.Length)
                    throw new OperationProtocolException("No key in active key store with id " + keyID);

                var encrypt = Aes.Create().CreateEncryptor(Keys[keyID], IV);
                var encBytes = encrypt.TransformFinalBlock(frameBuffer, offset + RtpFrameHeader.BaseSize, length - RtpFrameHeader.BaseSize);


                retArr = new byte[RtpFrameHeader.BaseSize + encBytes.Length];
                Buffer.BlockCopy(frameBuffer, offset, retArr, 0, RtpFrameHeader.BaseSize);
                Buffer.BlockCopy(encBytes, 0, retArr, RtpFrameHeader.BaseSize, encBytes.Length);
                retArr[MSG_LENGTH_FIELD_IDX + 0] = (byte)(encBytes.Length & 0xff);
                retArr[MSG_LENGTH_FIELD_IDX + 1] = (byte)(encBytes.Length >> 8 & 0xff);
            }
            else
            {
                retArr = new byte[length];
                Buffer.BlockCopy(frameBuffer, offset, retArr, 0, length);
            }

            return retArr;
        }
        /// <summary>
        /// Mirrors encryptFrame: it overwrites the length bytes of the given buffer with 0xff to
        /// rebuild the IV, decrypts the body, and stores the decrypted byte count, for example 20
        /// for a 32-byte ciphertext, in the length field of the returned copy.
        /// </summary>
        static byte[] decryptFrame(byte[] frameBuffer, int offset, int length)
        {
            byte keyID = (byte)(frameBuffer[MSG_FLAG_FIELD_IDX] & 0x0f);
            byte[] retArr;
            if (keyID != 0x0f)
            {
                frameBuffer[offset + MSG_LENGTH_FIELD_IDX + 0] = 0xff;
                frameBuffer[offset + MSG_LENGTH_FIELD_IDX + 1] = 0xff;
                var IV = new byte[16];
                Buffer.BlockCopy(frameBuffer, offset, IV, 0, 8);
                Buffer.BlockCopy(frameBuffer, offset, IV, 8, 8);
                if (keyID >= Keys.Length)
                    throw new OperationProtocolException("No key in active key store with id " + keyID);

                // Sized to the whole frame, which is at least the plaintext length because
                // decryption yields no more bytes than its input.
                var decBytes = new byte[length];
                // bw counts plaintext bytes; CryptoStream may hand them out in several chunks, so
                // the loop reads until it returns 0.
                var bw = 0;
                using (var aes = Aes.Create())
                using (var decrypt = aes.CreateDecryptor(Keys[keyID], IV))
                using (var csStream = new CryptoStream(new MemoryStream(frameBuffer, offset + RtpFrameHeader.BaseSize, length - RtpFrameHeader.BaseSize), decrypt, CryptoStreamMode.Read))
                    for (int n; (n = csStream.Read(decBytes, bw, length - bw)) > 0; )
                        bw += n;
                retArr = new byte[RtpFrameHeader.BaseSize + bw];
                Buffer.BlockCopy(frameBuffer, offset, retArr, 0, RtpFrameHeader.BaseSize);
                Buffer.BlockCopy(decBytes, 0, retArr, RtpFrameHeader.BaseSize, bw);
                retArr[MSG_LENGTH_FIELD_IDX + 0] = (byte)(bw & 0xff);
                retArr[MSG_LENGTH_FIELD_IDX + 1] = (byte)(bw >> 8 & 0xff);
            }
            else
            {
                retArr = new byte[length];
                Buffer.BlockCopy(frameBuffer, offset, retArr, 0, length);
            }
            return retArr;
        }
        /// <summary>
        /// Values are matched to definition fields by position, so fieldValues needs exactly one
        /// entry per field; a duplicate field name makes Dictionary.Add throw.
        /// </summary>
        private void buildFrameFromFields(MsgDefinition msgFormat, byte sequenceNum, Object[] fieldValues)
        {
            if (msgFormat.Fields.Length != fieldValues.Length)
                throw new OperationProtocolException("Invalid arguments. Incorrect amount of field values.");

            for (int i = 0; i < msgFormat.Fields.Length; i++)
                msgFieldValues.Add(msgFormat.Fields[i].Name, fieldValues[i]);


            var stream = new MemoryStream(frameBytes);
            var writer = new BinaryWriter(stream);

            writer.Write(msgFormat.AID);
            writer.Write(msgFormat.CommandID);
            writer.Write(sequenceNum);
            // The flags byte combines the key ID with the type bits; a TABLE message with key ID 3
            // gets 0x83.
            var msgFlags = msgFormat.KeyID;
            if (msgFormat.Type == MsgType.TABLE)
                msgFlags |= 0x80;
            if (msgFormat.Type == MsgType.EVENT)
                msgFlags |= 0x40;

            writer.Write(msgFlags);
            // A zero byte and a zero length placeholder fill the header up to the CRC slot, which
            // holds 0xffffffff while the checksum is computed.
            writer.Write((byte)0);
            writer.Write((ushort)0);
            writer.Write(0xffffffff);

            foreach (MsgField field in msgFormat.Fields)
            {
                var val = BodyFields[field.Name];
                // A null value is rejected here, after it has already been stored in BodyFields.
                if (val == null)
                    throw new OperationProtocolException("No value for field \"" + field.Name + "\"");
                field.Decoder.encode(writer, val);
            }

            // The position after the last field is the plaintext frame length; the body length
            // written at offset 6 is this minus BaseSize, so a frame ending at BaseSize + 20 gets
            // length 20.
            frameBytesWritePos = (int)stream.Position;

            stream.Position = MSG_LENGTH_FIELD_IDX;
            writer.Write((ushort)(frameBytesWritePos - RtpFrameHeader.BaseSize));

            // The CRC covers the plaintext frame with the real body length and the 0xffffffff CRC
            // slot; it is complemented and written at offset 8 before encryption, which is the
            // state Write reproduces after decrypting.
            var crc = ~Crc32.Compute(frameBytes, 0, frameBytesWritePos);
            stream.Position = 8;
            writer.Write(crc);

            // frameBytes is replaced by the encrypted array, so MessageBuffer and Length then
            // describe exactly the bytes to send, and the header is parsed from that encrypted
            // copy.
            frameBytes = encryptFrame(frameBytes, 0, frameBytesWritePos);
            rtpFrameHeader = new RtpFrameHeader(msgFormatLoader, frameBytes);
            frameBytesWritePos = frameBytes.Length;

            isComplete = true;
        }
    }
}
