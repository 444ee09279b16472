/*
 * Turns each terminal operation into a command frame: RtpFrame builds it from a named message
 * format and a one-byte sequence number, and the handler sends it over the connection that the
 * token identifies. Blocking calls register a listener under that sequence number and wait on a
 * countdown event. OnFrameReceived removes the listener and runs it when a non-event frame with
 * the same number arrives; otherwise the wait times out. checkResultMsg then turns any result code
 * other than success or partial success into an exception. Event frames skip the listener map:
 * OnFrameReceived decodes them by message name and forwards them to handler callbacks. Firmware,
 * configuration, file and data transfers loop over many such round trips.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Threading;
using System.Text.RegularExpressions;
using System.Collections.Generic;
using System.Collections.Concurrent;
using Zalmetix.RTP.Native.Msg;

namespace Zalmetix.RTP.Native.Impl
{
	/// <summary>
	/// Holds per-connection state: the pending-reply map, the sequence counter, the last known
	/// serial number and the firmware cancel flag.
	/// </summary>
	class RtpTerminal : ITerminal
	{
		/// <summary>
		/// 30 seconds, in milliseconds. SyncTimeout starts at this value, but GetDTSdata reads the
		/// constant directly, so changing SyncTimeout does not affect that method.
		/// </summary>
		private const int DEFAULT_SYNC_TIMEOUT = 30000;
		
		private readonly IMsgFormatLoader msgFormatLoader;
		/// <summary>
		/// Every outgoing frame goes through this handler's SendMessage, and all decoded events
		/// leave through its fire methods.
		/// </summary>
		private readonly ITerminalHandler handler;
		/// <summary>
		/// Passed with every SendMessage and CloseConnection call so the handler can tell which
		/// connection is meant.
		/// </summary>
		private readonly IConnectionToken token;
		/// <summary>
		/// Pending reply listeners keyed by sequence number. sendFrame adds entries and
		/// OnFrameReceived removes them when a reply with that number arrives. A concurrent
		/// dictionary lets both touch the map from different threads without extra locking.
		/// </summary>
		private readonly ConcurrentDictionary<int, RtpCompletionListener> delegateMap = new ConcurrentDictionary<int, RtpCompletionListener>();
		
		/// <summary>
		/// The last sequence number handed out; getNextSequenceNum increments it atomically, so
		/// commands sent at once from different threads get different numbers.
		/// </summary>
		private int nextSequenceNum = -1;
		/// <summary>
		/// Stays null until the asynchronous version reply matches the serial pattern or a
		/// heart-beat event supplies a value.
		/// </summary>
		private string serialNumber;
		/// <summary>
		/// Set by FirmwareCancel and cleared at the start of each FirmwareUpgrade. The upload loop
		/// reads it before each block and once more after the loop.
		/// </summary>
		private bool bFWcancel = false;
		
		/// <summary>
		/// Only stores its collaborators and sets the default timeout; nothing is sent until a
		/// method is called, and the Connect event fires only after GetInitialSerialNumber gets its
		/// reply.
		/// </summary>
		public RtpTerminal(IMsgFormatLoader msgFormatLoader, ITerminalHandler handler, IConnectionToken token)
		{
			this.msgFormatLoader = msgFormatLoader;
			this.SyncTimeout = DEFAULT_SYNC_TIMEOUT;
			this.token = token;
			this.handler = handler;
		}
		
		/// <summary>
		/// Milliseconds that most blocking calls wait for a reply. Echo, the manifest steps, the
		/// file-system calls, EmvClearing and PvpReadFile pass their own values instead.
		/// </summary>
		public int SyncTimeout { get; set; }
		
		public String SerialNumber {
			get {
				return serialNumber;
			}
		}
		
		/// <summary>
		/// Returns as soon as the frame is sent; the listener runs later, when the reply reaches
		/// OnFrameReceived. No timeout applies, so if no reply arrives, neither the Connect event
		/// nor the close happens.
		/// </summary>
		public void GetInitialSerialNumber()
		{
			RtpFrame frame = new RtpFrame(msgFormatLoader, "VERSION-CMD", getNextSequenceNum(), (byte)0);
			
			// A VERSION-MSG reply without a matching serial pattern neither fires Connect nor
			// closes the connection. Any other reply type closes it.
			RtpCompletionListener listener = (t, rxFrame) => {
				if(rxFrame.RtpHeader.Definition.Name.Equals("VERSION-MSG"))
				{
					// Captures the word characters between the quotes: version text containing
					// serialnr="AB12" yields "AB12". An empty value between the quotes also
					// matches and gives an empty serial.
					Match match = Regex.Match(rxFrame.GetBodyField<string>("VERSION-FLD"), "serialnr=\"(?<serial>\\w*)\"");
					if(match.Success)
					{
						serialNumber = match.Groups["serial"].Value;
						handler.fireConnectionEvent(this, ConnectEventType.Connect);
					}
				}
				else
					handler.CloseConnection(token);
			};
			
			sendFrame(frame, listener);
		}
		
		/// <summary>
		/// The opt byte goes into the same position that GetInitialSerialNumber fills with 0.
		/// </summary>
		public String GetVersion(byte opt = 0)
		{
			RtpFrame frame = new RtpFrame(msgFormatLoader, "VERSION-CMD", getNextSequenceNum(), opt);
			// Blocks for up to SyncTimeout milliseconds and throws OperationTimeoutException if no
			// reply arrives. checkResultMsg then throws if the result code is not success or
			// partial success.
			RtpFrame resFrame = sendFrame(frame, SyncTimeout);
			checkResultMsg(resFrame);
			return resFrame.GetBodyField<string>("VERSION-FLD");
		}
		
		public String GetStatus()
		{
			RtpFrame frame = new RtpFrame(msgFormatLoader, "STATUS-CMD", getNextSequenceNum());
			RtpFrame resFrame = sendFrame(frame, SyncTimeout);
			checkResultMsg(resFrame);
			return resFrame.GetBodyField<string>("STATUS-FLD");
		}
		
		/// <summary>
		/// getOrdinalForDisplay throws ArgumentException for an unmapped display before any frame
		/// is built or sent.
		/// </summary>
		public void SetDisplayMessage(Display display, String displayString)
		{
			RtpFrame frame = new RtpFrame(msgFormatLoader, "SET-MESSAGE-CMD", getNextSequenceNum(), getOrdinalForDisplay(display), displayString);
			RtpFrame resFrame = sendFrame(frame, SyncTimeout);
			checkResultMsg(resFrame);
		}
		
		public void SetDisplayMenu(Display display, MenuLayout menu)
		{
			// The frame body is the menu in its array form, built by menu.AsArray().
			RtpFrame frame = new RtpFrame(msgFormatLoader, "SHOW-MENU-CMD", getNextSequenceNum(), menu.AsArray());
			RtpFrame resFrame = sendFrame(frame, SyncTimeout);
			checkResultMsg(resFrame);
		}
		
		public void ClearDisplay(Display display)
		{
			RtpFrame frame = new RtpFrame(msgFormatLoader, "CLR-DISPLAY-CMD", getNextSequenceNum(), getOrdinalForDisplay(display));
			RtpFrame resFrame = sendFrame(frame, SyncTimeout);
			checkResultMsg(resFrame);
		}
		
		public void EnableKeyEvents()
		{
			// 1 turns key events on and DisableKeyEvents sends 0. Presses then arrive as
			// KEY-EVENT-EVT frames that OnFrameReceived forwards.
			RtpFrame frame = new RtpFrame(msgFormatLoader, "KEY-EVENT-CMD", getNextSequenceNum(), (byte)1);
			RtpFrame resFrame = sendFrame(frame, SyncTimeout);
			checkResultMsg(resFrame);
		}
		
		public void DisableKeyEvents()
		{
			RtpFrame frame = new RtpFrame(msgFormatLoader, "KEY-EVENT-CMD", getNextSequenceNum(), (byte)0);
			RtpFrame resFrame = sendFrame(frame, SyncTimeout);
			checkResultMsg(resFrame);
		}
		
		/// <summary>
		/// Builds the body as one count byte followed, for each pattern, by Frequency and then
		/// Duration. BinaryWriter writes them little-endian, at the widths of those property types.
		/// </summary>
		public void PlayBuzzer(BuzzerPattern[] patterns)
		{
			MemoryStream body = new MemoryStream();
			BinaryWriter writer = new BinaryWriter(body);
			
			// The count is cut to a byte: 256 patterns write a count of 0, yet all 256 entries are
			// still written after it.
			writer.Write((byte)patterns.Length);
			foreach(BuzzerPattern pattern in patterns)
			{
				writer.Write(pattern.Frequency);
				writer.Write(pattern.Duration);
			}
			
			RtpFrame frame = new RtpFrame(msgFormatLoader, "PLAY-BUZ-CMD", getNextSequenceNum(), body.ToArray());
			RtpFrame resFrame = sendFrame(frame, SyncTimeout);
			checkResultMsg(resFrame);
		}
		
		/// <summary>
		/// Same layout as PlayBuzzer: a count byte, then Pattern and Duration for each entry.
		/// </summary>
		public void PlayLeds(LedPattern[] patterns)
		{
			MemoryStream body = new MemoryStream();
			BinaryWriter writer = new BinaryWriter(body);
			
			writer.Write((byte)patterns.Length);
			foreach(LedPattern pattern in patterns)
			{
				writer.Write(pattern.Pattern);
				writer.Write(pattern.Duration);
			}
			
			RtpFrame frame = new RtpFrame(msgFormatLoader, "PLAY-LED-CMD", getNextSequenceNum(), body.ToArray());
			RtpFrame resFrame = sendFrame(frame, SyncTimeout);
			checkResultMsg(resFrame);
		}
		
		/// <summary>
		/// mifareMode picks mode byte 2, otherwise 0. The fixed byte 1 and the timeout follow. The
		/// reply is only checked for its result code; nothing else is read from it.
		/// </summary>
		public void ScanCard(bool mifareMode, uint timeout)
		{
			RtpFrame frame = new RtpFrame(msgFormatLoader, "SCAN-CARD-CMD", getNextSequenceNum(), mifareMode ? (byte)2 :  
			                              (byte)0, (byte)1, timeout);
			RtpFrame resFrame = sendFrame(frame, SyncTimeout);
			checkResultMsg(resFrame);
		}
		
		public void ScanCard(uint type, uint timeout)
		{
			// type is cut to its low byte, so 258 is sent as 2.
			RtpFrame frame = new RtpFrame(msgFormatLoader, "SCAN-CARD-CMD", getNextSequenceNum(), (byte)(type), (byte)1, timeout);
			RtpFrame resFrame = sendFrame(frame, SyncTimeout);
			checkResultMsg(resFrame);
		}
		
		public byte[] ExchangePICCApdu(byte[] apdu)
		{
			// The apdu bytes go out unchanged, and the card's answer is returned from APDU-FLD.
			RtpFrame frame = new RtpFrame(msgFormatLoader, "EX-CARD-APDU-CMD", getNextSequenceNum(), apdu);
			RtpFrame resFrame = sendFrame(frame, SyncTimeout);
			checkResultMsg(resFrame);
			return resFrame.GetBodyField<byte[]>("APDU-FLD");
		}
		
		/// <summary>
		/// Parses INFO-FLD as fixed slots: 2 bytes, the SAK byte, a UID length, a 12-byte UID slot,
		/// an ATS length and a 255-byte ATS slot. The two slots are then trimmed to their stated
		/// lengths.
		/// </summary>
		public NfcTypeACardInfo GetTypeACardInfo()
		{
			RtpFrame frame = new RtpFrame(msgFormatLoader, "CARD-INFO-CMD", getNextSequenceNum());
			RtpFrame resFrame = sendFrame(frame, SyncTimeout);
			checkResultMsg(resFrame);
			
			BinaryReader reader = new BinaryReader(new MemoryStream(resFrame.GetBodyField<byte[]>("INFO-FLD")));
			byte[] choosenUid = new byte[2];
			// BinaryReader.Read returns fewer bytes when the body is short and leaves the rest of
			// the array zero. ReadByte throws EndOfStreamException if the body ends before that
			// byte.
			reader.Read(choosenUid, 0, 2);
			byte sak = reader.ReadByte();
			byte uidLength = reader.ReadByte();
			byte[] uid = new byte[12];
			reader.Read(uid, 0, uid.Length);
			byte atsLength = reader.ReadByte();
			byte[] ats = new byte[255];
			reader.Read(ats, 0, ats.Length);
			
			// A UID length of 7 keeps the first 7 of the 12 slot bytes, while 13 would run past
			// the slot, so it is rejected here. The ATS length byte tops out at 255, which always
			// fits its 255-byte slot.
			if(uidLength > uid.Length)
				throw new OperationProtocolException("UID length " + uidLength + " exceeds the UID field size");
			
			byte[] subUid = new byte[uidLength];
			Buffer.BlockCopy(uid, 0, subUid, 0, uidLength);
			uid = subUid;
			
			byte[] subAts = new byte[atsLength];
			Buffer.BlockCopy(ats, 0, subAts, 0, atsLength);
			ats = subAts;
			
			return new NfcTypeACardInfo(NfcCardType.Iso14443A, sak, choosenUid, uid, ats);
		}
		
		/// <summary>
		/// Parses INFO-FLD as a 12-byte UID, a PUPI length byte and a 256-byte PUPI slot. Because a
		/// length byte is at most 255, the trim always fits.
		/// </summary>
		public NfcTypeBCardInfo GetTypeBCardInfo()
		{
			RtpFrame frame = new RtpFrame(msgFormatLoader, "CARD-INFO-CMD", getNextSequenceNum());
			RtpFrame resFrame = sendFrame(frame, SyncTimeout);
			checkResultMsg(resFrame);
			
			BinaryReader reader = new BinaryReader(new MemoryStream(resFrame.GetBodyField<byte[]>("INFO-FLD")));
			byte[] uid = new byte[12];
			reader.Read(uid, 0, 12);
			byte length = reader.ReadByte();
			byte[] pupi = new byte[256];
			reader.Read(pupi, 0, 256);
			
			byte[] subPupi = new byte[length];
			Buffer.BlockCopy(pupi, 0, subPupi, 0, length);
			pupi = subPupi;
			
			return new NfcTypeBCardInfo(NfcCardType.Iso14443B, 0, uid, pupi);
		}
		
		public void CancelScan()
		{
			RtpFrame frame = new RtpFrame(msgFormatLoader, "SCAN-CANCEL-CMD", getNextSequenceNum());
			RtpFrame resFrame = sendFrame(frame, SyncTimeout);
			checkResultMsg(resFrame);
		}
		
		/// <summary>
		/// Each entry is SectorId, written at its own type's width, followed by exactly the first 6
		/// key bytes. A SectorKey shorter than 6 bytes makes Write throw ArgumentException. No
		/// count prefix is written.
		/// </summary>
		public void SetMifareSectorKeys(MifareSectorKeys[] sectorKeys, bool isKeyA)
		{
			MemoryStream body = new MemoryStream();
			BinaryWriter writer = new BinaryWriter(body);
			
			foreach(MifareSectorKeys key in sectorKeys)
			{
				writer.Write(key.SectorId);
				writer.Write(key.SectorKey, 0, 6);
			}
			
			// The key-A flag byte, 1 or 0, goes before the packed entries.
			RtpFrame frame = new RtpFrame(msgFormatLoader, "SET-MIFARE-KEYS-CMD", getNextSequenceNum(), (byte)(isKeyA ? 0x01 : 0x00), body.ToArray());
			RtpFrame resFrame = sendFrame(frame, SyncTimeout);
			checkResultMsg(resFrame);
		}
		
		/// <summary>
		/// Sends the requested block numbers as raw bytes. The block numbers in the result come
		/// from the reply, not from blockList.
		/// </summary>
		public MifareBlockData[] ReadMifareBlocks(byte[] blockList)
		{
			RtpFrame frame = new RtpFrame(msgFormatLoader, "READ-MIFARE-CMD", getNextSequenceNum(), blockList);
			RtpFrame resFrame = sendFrame(frame, SyncTimeout);
			checkResultMsg(resFrame);
			
			byte[] blockData = resFrame.GetBodyField<byte[]>("BLOCK-DATA-FLD");
			// Each block takes 17 bytes, a block number and 16 data bytes, so 3 requested blocks
			// need a 51-byte reply. Any other length throws before parsing.
			if(blockData.Length != blockList.Length * 17)
				throw new OperationProtocolException("Did not received the expected 17 bytes per block");
			
			MifareBlockData[] readBlocks = new MifareBlockData[blockList.Length];
			byte i = 0;
			
			// j moves 17 bytes per pass, and because the length check passed, the loop fills
			// readBlocks exactly.
			for(int j = 0; j < blockData.Length; ) 
			{
				byte blockNumber = blockData[j++];
				byte[] data = new byte[16];
				Buffer.BlockCopy(blockData, j, data, 0, 16);
				j += 16;
				
				readBlocks[i++] = new MifareBlockData(blockNumber, data);
			}
			
			return readBlocks;
		}
		
		/// <summary>
		/// Each block is packed as its number plus the first 16 data bytes. BlockData shorter than
		/// 16 bytes makes Write throw ArgumentException.
		/// </summary>
		public void WriteMifareBlocks(MifareBlockData[] blockData)
		{
			MemoryStream body = new MemoryStream();
			BinaryWriter writer = new BinaryWriter(body);
			
			foreach(MifareBlockData block in blockData)
			{
				writer.Write(block.BlockNumber);
				writer.Write(block.BlockData, 0, 16);
			}
			
			RtpFrame frame = new RtpFrame(msgFormatLoader, "WRITE-MIFARE-CMD", getNextSequenceNum(), body.ToArray());
			RtpFrame resFrame = sendFrame(frame, SyncTimeout);
			checkResultMsg(resFrame);
		}
		
		public String GetSettings(uint aid)
		{
			// A fixed uint 0 goes before the aid.
			RtpFrame frame = new RtpFrame(msgFormatLoader, "SETTINGS-GET-CMD", getNextSequenceNum(), 0u, aid);
			RtpFrame resFrame = sendFrame(frame, SyncTimeout);
			checkResultMsg(resFrame);
			return resFrame.GetBodyField<string>("SETTINGS-FLD");
		}
		
		public void SetSettings(String xml)
		{
			// The xml string is passed to the frame as it is.
			RtpFrame frame = new RtpFrame(msgFormatLoader, "SETTINGS-SET-CMD", getNextSequenceNum(), xml);
			RtpFrame resFrame = sendFrame(frame, SyncTimeout);
			checkResultMsg(resFrame);
		}
		
		/// <summary>
		/// Sends the same frame and reads the same field as GetTime.
		/// </summary>
		public uint GetDateTime()
		{
			RtpFrame frame = new RtpFrame(msgFormatLoader, "TIME-GET-CMD", getNextSequenceNum());
			RtpFrame resFrame = sendFrame(frame, SyncTimeout);
			checkResultMsg(resFrame);
			return resFrame.GetBodyField<uint>("TIMESTAMP-FLD");
		}
		
		/// <summary>
		/// Sends the same frame as SetTime.
		/// </summary>
		public void SetDateTime(uint unixTimestamp)
		{
			RtpFrame frame = new RtpFrame(msgFormatLoader, "TIME-SET-CMD", getNextSequenceNum(), unixTimestamp);
			RtpFrame resFrame = sendFrame(frame, SyncTimeout);
			checkResultMsg(resFrame);
		}
		
		public void Restart()
		{
			// Both byte arguments are fixed; the caller supplies nothing.
			RtpFrame frame = new RtpFrame(msgFormatLoader, "RESTART-CMD", getNextSequenceNum(), (byte)0x55, (byte)1);
			RtpFrame resFrame = sendFrame(frame, SyncTimeout);
			checkResultMsg(resFrame);
		}
		
		public byte[] PowerOnSAM(uint samSlotId, SamSlotVoltage voltage)
		{
			// The slot id is cut to a byte. An unmapped voltage throws ArgumentException before
			// sending.
			RtpFrame frame = new RtpFrame(msgFormatLoader, "SAM-POWER-ON-CMD", getNextSequenceNum(),(byte)samSlotId, getOrdinalForSamVoltage(voltage));
			
			RtpFrame resFrame = sendFrame(frame, SyncTimeout);
			checkResultMsg(resFrame);
			
			// The bytes the terminal returns in HIST-FLD after powering the slot.
			return resFrame.GetBodyField<byte[]>("HIST-FLD");
		}
		
		public void PowerOffSAM(uint samSlotId)
		{
			RtpFrame frame = new RtpFrame(msgFormatLoader, "SAM-POWER-OFF-CMD", getNextSequenceNum(), (byte)samSlotId);
			RtpFrame resFrame = sendFrame(frame, SyncTimeout);
			checkResultMsg(resFrame);
		}
		
		public byte[] ExchangeSAMApdu(uint samSlotId, byte[] apdu)
		{
			// Same slot truncation as PowerOnSAM. The apdu follows the slot byte.
			RtpFrame frame = new RtpFrame(msgFormatLoader, "EX-SAM-APDU-CMD", getNextSequenceNum(), (byte)samSlotId, apdu);
			RtpFrame resFrame = sendFrame(frame, SyncTimeout);
			checkResultMsg(resFrame);
			return resFrame.GetBodyField<byte[]>("APDU-FLD");
		}
		
		public byte[] Echo(byte[] echoBytes)
		{
			RtpFrame frame = new RtpFrame(msgFormatLoader, "ECHO-CMD", getNextSequenceNum(), echoBytes);
			// Waits a fixed 1000 ms no matter what SyncTimeout is set to.
			RtpFrame resFrame = sendFrame(frame, 1000);
			checkResultMsg(resFrame);
			
			return resFrame.GetBodyField<byte[]>("DATA-FLD");
		}
		
		public void CaptureFinger(byte purpose, int timeout)
		{
			// A negative timeout wraps when cast: -1 is sent as 4294967295.
			RtpFrame frame = new RtpFrame(msgFormatLoader, "FINGER-CAPTURE-CMD", getNextSequenceNum(), purpose, (uint)timeout);
			RtpFrame resFrame = sendFrame(frame, SyncTimeout);
			checkResultMsg(resFrame);
		}
		
		public void CancelFinger()
		{
			RtpFrame frame = new RtpFrame(msgFormatLoader, "FINGER-CANCEL-CMD", getNextSequenceNum());
			RtpFrame resFrame = sendFrame(frame, SyncTimeout);
			checkResultMsg(resFrame);
		}
		
		public void GetToken(uint timeout)
		{
			RtpFrame frame = new RtpFrame(msgFormatLoader, "TOKEN-CMD", getNextSequenceNum(), timeout);
			RtpFrame resFrame = sendFrame(frame, SyncTimeout);
			checkResultMsg(resFrame);
		}
		
		public void DoPayment(uint cents, uint timeout)
		{
			// The amount in cents and the timeout go out as two uints, in that order.
			RtpFrame frame = new RtpFrame(msgFormatLoader, "PAYMENT-CMD", getNextSequenceNum(), cents, timeout);
			RtpFrame resFrame = sendFrame(frame, SyncTimeout);
			checkResultMsg(resFrame);
		}	
		
		public void GetBalance(uint timeout)
		{
			RtpFrame frame = new RtpFrame(msgFormatLoader, "BALANCE-CMD", getNextSequenceNum(), timeout);
			RtpFrame resFrame = sendFrame(frame, SyncTimeout);
			checkResultMsg(resFrame);
		}
		
		public void AbortPayment()
		{
			RtpFrame frame = new RtpFrame(msgFormatLoader, "PAYRESET-CMD", getNextSequenceNum());
			RtpFrame resFrame = sendFrame(frame,SyncTimeout);
			checkResultMsg(resFrame);
		}
		
		/// <summary>
		/// Reduces each bound to whole seconds since the Unix epoch; fractions are dropped by the
		/// cast. Subtraction ignores DateTime.Kind, so local times are counted as if they were UTC.
		/// One day after the epoch gives 86400.
		/// </summary>
		public BufferInfo GetBufferInfo(DateTime start, DateTime end)
		{
			uint tstart = (uint)(start - new DateTime(1970,1,1)).TotalSeconds;
			uint tend = (uint)(end - new DateTime(1970,1,1)).TotalSeconds;
			
			RtpFrame frame = new RtpFrame(msgFormatLoader, "BUFFERINFO-CMD", getNextSequenceNum(), tstart, tend);
			RtpFrame resFrame = sendFrame(frame, SyncTimeout);
			checkResultMsg(resFrame);
			
			// Each count is read from its own named field, and each read can throw if the reply
			// lacks that field.
			BufferInfo info  = new BufferInfo ();
			info.AmountBuffered  = resFrame.GetBodyField<uint>("AMOUNT_BUFFERED-FLD");
			info.AmountFailed  = resFrame.GetBodyField<uint>("AMOUNT_FAILED-FLD");
			info.AmountSucceeded  = resFrame.GetBodyField<uint>("AMOUNT_SUCCEEDED-FLD");
			info.NumberBuffered  = resFrame.GetBodyField<uint>("NUMBER_BUFFERED-FLD");
			info.NumberFailed  = resFrame.GetBodyField<uint>("NUMBER_FAILED-FLD");
			info.NumberSucceeded  = resFrame.GetBodyField<uint>("NUMBER_SUCCEEDED-FLD");
			return info;		
		}
		
		/// <summary>
		/// checkResultMsg already read RESULT-FLD and threw for anything else, so the byte returned
		/// here is always the success or partial-success code.
		/// </summary>
		public byte LastTransactionStatus()
		{
			RtpFrame frame = new RtpFrame(msgFormatLoader, "TRXINFO-CMD", getNextSequenceNum());
			RtpFrame resFrame = sendFrame(frame, SyncTimeout);
			checkResultMsg(resFrame);
			return resFrame.GetBodyField<byte>("RESULT-FLD");
		}
		
		/// <summary>
		/// Only raises the flag. A block already being sent finishes first, and the upload stops
		/// before the next block.
		/// </summary>
		public void FirmwareCancel()
		{
			bFWcancel = true;
		}
		
		/// <summary>
		/// Sends the file in 1408-byte blocks, each tagged with its byte offset, then sends the
		/// manifest command and restarts the terminal. Any failure inside the block loop, including
		/// a terminal error code or a timeout, is rethrown wrapped in a plain Exception.
		/// </summary>
		public void FirmwareUpgrade(string filename)
		{
			bFWcancel = false;
			int blockSize = 1408;
			byte[] block = new byte[blockSize];
			uint total_sent = 0;
			long filesize;
			int length = 0;
			FileStream stream;
			try
			{
				stream = new FileStream( filename, FileMode.Open, FileAccess.Read );
				filesize = stream.Length;
			}
			catch(Exception e)
			{
				// Open failures such as a missing file or denied access come out as a plain
				// Exception with the cause as its inner exception.
				throw new Exception("Could not open firmware file", e);
			}
			try
			{
					if (stream!=null) 
					{
						// The file header is read through EFRfile first. The position is then
						// reset to 0, so the header bytes are uploaded along with the rest of the
						// file.
						EFRfile efrFile = new EFRfile(stream);
						efrFile.getHeader();
						stream.Position=0;

						bool lastBlock = false;
						while (!lastBlock)
						{
							// The cancel flag is checked once per block, before reading it.
							if (!bFWcancel) 
							{
								length = stream.Read(block, 0, blockSize);
								// Any short read counts as the end. A file whose length is an
								// exact multiple of the block size ends with an empty block: 2816
								// bytes go out as 1408, 1408 and then 0.
								if ( length != blockSize ) 
								{ //must be last block
									byte[] lastChunkLengthCorrect = new byte[length];
									Array.Copy(block, 0, lastChunkLengthCorrect, 0, length);
									block = lastChunkLengthCorrect;
									lastBlock = true;
								}
								// total_sent is this block's starting offset in the file; it is
								// advanced only after the block is acknowledged.
								RtpFrame frame = new RtpFrame(msgFormatLoader, "FIRMWARE-BLOCK-CMD", getNextSequenceNum(), total_sent, block);
								RtpFrame resFrame = sendFrame(frame, SyncTimeout);
								checkResultMsg(resFrame);
								
								total_sent += (uint)length;
								// Percent of bytes acknowledged: 704 of 1408 bytes reports 50. For
								// an empty file, 0 divided by 0 gives NaN.
								handler.fireFirmwareProgressEvent(this, "Uploading", ((float)total_sent/filesize) * 100f);
							}
							else 
							{
								lastBlock = true;
							}
						}
					}
			}
			catch(Exception e)
			{
				throw new Exception("Error occured sending firmware", e);
			}
			finally
			{
				// The file is closed on success, on failure and on cancel.
				stream.Close();
			}

			// Checked again after the loop, so a cancel that arrives after the last block was sent
			// still takes the cancel path and throws.
			if (!bFWcancel) 
			{
				handler.fireFirmwareProgressEvent(this, "Manifesting", 100);
				RtpFrame frame = new RtpFrame(msgFormatLoader, "FIRMWARE-MANIFEST-CMD", getNextSequenceNum());
				// The manifest step gets a fixed 120-second wait.
				RtpFrame resFrame = sendFrame(frame, 120000);
				checkResultMsg(resFrame);
				// Restart runs only after a successful manifest. Its own errors propagate
				// unwrapped.
				this.Restart();
			}
			else
			{
				handler.fireFirmwareProgressEvent(this, "Canceled", 100);
				throw new Exception("Firmware upload canceled");
			}
		}
		
		/// <summary>
		/// Uses the same 1408-byte chunking as FirmwareUpgrade, but it has no cancel flag and no
		/// restart. The index goes with every block and with the manifest, and the manifest also
		/// carries the total file size.
		/// </summary>
		public void ConfigUpdate(string filename, int index)
		{
			int blockSize = 1408;
			byte[] block = new byte[blockSize];
			uint total_sent = 0;
			uint total_size;
			int length = 0;
			FileStream stream;
			try
			{
				stream = new FileStream( filename, FileMode.Open, FileAccess.Read );
				// The file length is cut to uint and used both for progress and in the manifest
				// frame.
				total_size = (uint)stream.Length;
			}
			catch(Exception e)
			{
				throw new Exception("Could not open firmware file", e);
			}
			try
			{
				stream.Position=0;
				bool lastBlock = false;
				while (!lastBlock)
				{
					length = stream.Read(block, 0, blockSize);
					// As with firmware, a length that is an exact multiple of 1408 ends with an
					// empty block.
					if ( length != blockSize ) 
					{ //must be last block
						byte[] lastChunkLengthCorrect = new byte[length];
						Array.Copy(block, 0, lastChunkLengthCorrect, 0, length);
						block = lastChunkLengthCorrect;
						lastBlock = true;
					}
					
					
					// Argument order is index, then the block's starting offset, then the bytes.
					RtpFrame frame = new RtpFrame(msgFormatLoader, "CONFIG-BLOCK-CMD", getNextSequenceNum(), index, total_sent, block);
					RtpFrame resFrame = sendFrame(frame, SyncTimeout);
					checkResultMsg(resFrame);
					
					total_sent += (uint)length;
					handler.fireConfigProgressEvent(this, "Uploading", ((float)total_sent/total_size) * 100f);
				}		
			}
			catch(Exception e)
			{
				throw new Exception("Error occured sending firmware", e);
			}
			finally
			{
				stream.Close();
			}

			// The manifest is sent outside the try block, so its errors are not wrapped.
			handler.fireConfigProgressEvent(this, "Manifesting", 100);
			RtpFrame frame2 = new RtpFrame(msgFormatLoader, "CONFIG-MANIFEST-CMD", getNextSequenceNum(), index, total_size);
			// Gets the same fixed 120-second wait as the firmware manifest.
			RtpFrame resFrame2 = sendFrame(frame2, 120000);
			checkResultMsg(resFrame2);
		}
		
		public void EmvTransaction(byte[] tlv)
		{
			RtpFrame frame = new RtpFrame(msgFormatLoader, "EMV-TRANSACTION-CMD", getNextSequenceNum(), tlv);
			RtpFrame resFrame = sendFrame(frame, SyncTimeout);
			checkResultMsg(resFrame);
		}	
		
		public void EmvDataInject(byte[] tlv)
		{
			RtpFrame frame = new RtpFrame(msgFormatLoader, "EMV-DATA-INJECT-CMD", getNextSequenceNum(), tlv);
			RtpFrame resFrame = sendFrame(frame, SyncTimeout);
			checkResultMsg(resFrame);
		}	
		
		public void EmvIcrTransaction(byte[] tlv)
		{
			RtpFrame frame = new RtpFrame(msgFormatLoader, "EMV-ICR-TRANSACTION-CMD", getNextSequenceNum(), tlv);
			RtpFrame resFrame = sendFrame(frame, SyncTimeout);
			checkResultMsg(resFrame);
		}
		
		public void EmvIcrOnlineCmd(EmvIcrOnlineResult onlineResult, byte[] tlv)
		{
			// Approved maps to 1 and Declined to 2. Any other value throws ArgumentException
			// before sending.
			RtpFrame frame = new RtpFrame(msgFormatLoader, "EMV-ICR-ONLINE-CMD", getNextSequenceNum(), getOrdinalForIcrOnlineResult(onlineResult), tlv);
			RtpFrame resFrame = sendFrame(frame, SyncTimeout);
			checkResultMsg(resFrame);
		}	
		
		public void EmvDteTransaction(byte[] tlv)
		{
			RtpFrame frame = new RtpFrame(msgFormatLoader, "EMV-DTE-TRANSACTION-CMD", getNextSequenceNum(), tlv);
			RtpFrame resFrame = sendFrame(frame, SyncTimeout);
			checkResultMsg(resFrame);
		}	
		
		public void EmvCancel()
		{
			RtpFrame frame = new RtpFrame(msgFormatLoader, "EMV-CANCEL-CMD", getNextSequenceNum());
			RtpFrame resFrame = sendFrame(frame, SyncTimeout);
			checkResultMsg(resFrame);
		}
		
		/// <summary>
		/// Uses its own timeout, 60 seconds by default, instead of SyncTimeout.
		/// </summary>
		public void EmvClearing(byte clearingType, byte[] clearingRecord, int timeoutMs = 60000)
		{
			RtpFrame frame = new RtpFrame(msgFormatLoader, "EMV-CLEARING-CMD", getNextSequenceNum(), clearingType, clearingRecord);
			RtpFrame resFrame = sendFrame(frame, timeoutMs);
			checkResultMsg(resFrame);
		}
		
		public byte[] EmvGetTornLog(byte option)
		{
			RtpFrame frame = new RtpFrame(msgFormatLoader, "EMV-TORNLOG-CMD", getNextSequenceNum(), option);
			RtpFrame resFrame = sendFrame(frame, SyncTimeout);
			checkResultMsg(resFrame);
			byte[] data;
			// If reading TLV-FLD throws for any reason, the method returns an empty array instead
			// of failing.
			try
			{
				data = resFrame.GetBodyField<byte[]>("TLV-FLD");
			}
			catch
			{
				data = new byte[0];
			}
			return data;
		}
		
		public void EmvBatch()
		{
			RtpFrame frame = new RtpFrame(msgFormatLoader, "EMV-BATCH-CMD", getNextSequenceNum());
			RtpFrame resFrame = sendFrame(frame, SyncTimeout);
			checkResultMsg(resFrame);
		}
		
		public byte[] PvpReadFile(byte fileAddress, uint offset, uint length, int timeoutMs = 60000)
		{
			// The file address is widened to uint and sent ahead of the offset and length.
			RtpFrame frame = new RtpFrame(msgFormatLoader, "PVP-READ-FILE-CMD", getNextSequenceNum(), (uint)fileAddress, offset, length);
			RtpFrame resFrame = sendFrame(frame, timeoutMs);
			checkResultMsg(resFrame);
			return resFrame.GetBodyField<byte[]>("DATA");
		}
		
		/// <summary>
		/// With pause set, the pause command must succeed first. If it throws or times out,
		/// CloseConnection is not reached.
		/// </summary>
		public void Disconnect(bool pause)
		{
			if(pause)
			{
				RtpFrame frame = new RtpFrame(msgFormatLoader, "CLOUD-PAUSE-CMD", getNextSequenceNum());
				RtpFrame resFrame = sendFrame(frame, SyncTimeout);
				checkResultMsg(resFrame);
			}
			
			// close our socket
			handler.CloseConnection(token);
		}
		
		public void TestNFC (Antenna antenna)
		{
			// An unmapped antenna throws ArgumentException before sending.
			RtpFrame frame = new RtpFrame(msgFormatLoader, "TESTNFC-CMD", getNextSequenceNum(), getOrdinalForAntenna(antenna));
			RtpFrame resFrame = sendFrame(frame, SyncTimeout);
			checkResultMsg(resFrame);
		}
		
		public void SetLcdTest (Display display, byte pattern)
		{
			// The display is mapped as in SetDisplayMessage; the pattern byte follows it
			// unchanged.
			RtpFrame frame = new RtpFrame(msgFormatLoader, "SET-LCDTEST-CMD", getNextSequenceNum(), getOrdinalForDisplay(display), pattern);
			RtpFrame resFrame = sendFrame(frame, SyncTimeout);
			checkResultMsg(resFrame);
		}
		
		public byte[] ReadEeprom(uint offset, uint length)
		{
			RtpFrame frame = new RtpFrame(msgFormatLoader, "READ-EEPROM-CMD", getNextSequenceNum(), offset, length);
			RtpFrame resFrame = sendFrame(frame, SyncTimeout);
			checkResultMsg(resFrame);
			return resFrame.GetBodyField<byte[]>("DATA-FLD");
		}
		
		public void WriteEeprom(uint offset, uint length, byte[] data)
		{
			// length is sent as given and is not derived from data.Length.
			RtpFrame frame = new RtpFrame(msgFormatLoader, "WRITE-EEPROM-CMD", getNextSequenceNum(), offset, length, data);
			RtpFrame resFrame = sendFrame(frame, SyncTimeout);
			checkResultMsg(resFrame);
		}
		
		public void MaxQTest()
		{
			RtpFrame frame = new RtpFrame(msgFormatLoader, "MAXQ-CMD", getNextSequenceNum());
			RtpFrame resFrame = sendFrame(frame, SyncTimeout);
			checkResultMsg(resFrame);
		}
		
		public void ExtSocketTest()
		{
			RtpFrame frame = new RtpFrame(msgFormatLoader, "EXTSOCKET-CMD", getNextSequenceNum());
			RtpFrame resFrame = sendFrame(frame, SyncTimeout);
			checkResultMsg(resFrame);
		}
		
		public void ExtFlashTest()
		{
			RtpFrame frame = new RtpFrame(msgFormatLoader, "EXTFLASHTEST-CMD", getNextSequenceNum());
			RtpFrame resFrame = sendFrame(frame, SyncTimeout);
			checkResultMsg(resFrame);
		}
		
		public void MDBTest()
		{
			RtpFrame frame = new RtpFrame(msgFormatLoader, "MDBTEST-CMD", getNextSequenceNum());
			RtpFrame resFrame = sendFrame(frame, SyncTimeout);
			checkResultMsg(resFrame);
		}
		
		public void SetTime(uint timestamp)
		{
			RtpFrame frame = new RtpFrame(msgFormatLoader, "TIME-SET-CMD", getNextSequenceNum(), timestamp);
			RtpFrame resFrame = sendFrame(frame, SyncTimeout);
			checkResultMsg(resFrame);
		}
		
		public uint GetTime()
		{
			RtpFrame frame = new RtpFrame(msgFormatLoader, "TIME-GET-CMD", getNextSequenceNum());
			RtpFrame resFrame = sendFrame(frame, SyncTimeout);
			checkResultMsg(resFrame);
			return resFrame.GetBodyField<uint>("TIMESTAMP-FLD");
		}
		
		public void EnableSingleTestTxn(uint hid)
		{
			RtpFrame frame = new RtpFrame(msgFormatLoader, "TST_SINGLE_TXN-CMD", getNextSequenceNum(), hid);
			RtpFrame resFrame = sendFrame(frame, SyncTimeout);
			checkResultMsg(resFrame);
		}
		
		/// <summary>
		/// Sends the header request, then keeps asking with an empty string until the terminal
		/// returns an empty DATA-FLD, appending each chunk as text. Encoding.Default depends on the
		/// platform, so the same bytes can decode differently on different machines.
		/// </summary>
		public String GetDTSdata(String dexheader)
		{
			StringBuilder sb = new StringBuilder(4000);
			byte[] bytes = null;
			
			// Tries the header request up to four times, each attempt with a new sequence number.
			// The first success leaves the loop.
			for(int i = 0; i < 4; i++)
			{
				try
				{
					// data header read
					RtpFrame frame = new RtpFrame(msgFormatLoader, "EVADTS-DATA-GET-CMD", getNextSequenceNum(), dexheader);
					RtpFrame resFrame = sendFrame(frame, DEFAULT_SYNC_TIMEOUT);
					checkResultMsg(resFrame);
					
					bytes = resFrame.GetBodyField<byte[]>("DATA-FLD");
					sb.Append(Encoding.Default.GetString(bytes));
				}
				catch(Exception e)
				{
					// i == 3 is the fourth attempt, and its exception is rethrown. Earlier
					// failures are dropped.
					if(i == 3)
						throw e;
					else
						continue;
				}
				
				// Reached only after a successful attempt, which ends the retries.
				break;
			}
			

			// bytes was assigned by the successful attempt. An empty first chunk skips this loop
			// and returns only the header text.
			while(bytes.Length != 0)
			{
				// data read
				RtpFrame frame2 = new RtpFrame(msgFormatLoader, "EVADTS-DATA-GET-CMD", getNextSequenceNum(), "");
				RtpFrame resFrame2 = sendFrame(frame2, DEFAULT_SYNC_TIMEOUT);
				checkResultMsg(resFrame2);
				
				bytes = resFrame2.GetBodyField<byte[]>("DATA-FLD");
				sb.Append(Encoding.Default.GetString(bytes));
			}
			
			return sb.ToString();
		}
		
		public void CleanFlashLog()
		{
			RtpFrame frame = new RtpFrame(msgFormatLoader, "FLASH-CLEAR-LOG-CMD", getNextSequenceNum());
			RtpFrame resFrame = sendFrame(frame, SyncTimeout);
			checkResultMsg(resFrame);			
		}
		
		public String GetFlashLog(int offset, int length)
		{
			RtpFrame frame = new RtpFrame(msgFormatLoader, "FLASH-GET-LOG-CMD", getNextSequenceNum(), offset, length);
			RtpFrame resFrame = sendFrame(frame, SyncTimeout);
			checkResultMsg(resFrame);
			
			return resFrame.GetBodyField<string>("DATA-FLD");
		}
		
		public String GetFlashConfigLog()
		{
			RtpFrame frame = new RtpFrame(msgFormatLoader, "FLASH-GET-LOGCFG-CMD", getNextSequenceNum());
			RtpFrame resFrame = sendFrame(frame, SyncTimeout);
			checkResultMsg(resFrame);
			
			return resFrame.GetBodyField<string>("DATA-FLD");
		}
		
		public void SetFlashConfigLog(String xml)
		{
			RtpFrame frame = new RtpFrame(msgFormatLoader, "FLASH-SET-LOGCFG-CMD", getNextSequenceNum(), xml);
			RtpFrame resFrame = sendFrame(frame, SyncTimeout);
			checkResultMsg(resFrame);
		}
		
		public void SetTlvData(uint type, byte[] data)
		{
			RtpFrame frame = new RtpFrame(msgFormatLoader, "SET_TLV-CMD", getNextSequenceNum(), type, data);
			RtpFrame resFrame = sendFrame(frame, SyncTimeout);
			checkResultMsg(resFrame);
		}
		
		public byte[] GetTlvData(uint type)
		{
			RtpFrame frame = new RtpFrame(msgFormatLoader, "GET_TLV-CMD", getNextSequenceNum(), type);
			RtpFrame resFrame = sendFrame(frame, SyncTimeout);
			checkResultMsg(resFrame);
			
			return resFrame.GetBodyField<byte[]>("DATA-FLD");
		}

		public byte[] GetEventData()
		{
			RtpFrame frame = new RtpFrame(msgFormatLoader, "EVENT-READ-CMD", getNextSequenceNum());
			RtpFrame resFrame = sendFrame(frame, SyncTimeout);
			checkResultMsg(resFrame);
			
			return resFrame.GetBodyField<byte[]>("DATA-FLD");
		}
		
		public void DiscardEventData(bool format)
		{
			// true is sent as 1 and false as 0.
			byte discardType = 0;
			if (format) 
				discardType = 1;
			RtpFrame frame = new RtpFrame(msgFormatLoader, "EVENT-DISCARD-CMD", getNextSequenceNum(), discardType);
			RtpFrame resFrame = sendFrame(frame, SyncTimeout);
			checkResultMsg(resFrame);
		}

		/// <summary>
		/// Pages through the directory listing until the result is no longer partial success. Names
		/// end up in the default string order of SortedDictionary. A name that repeats on any page
		/// makes Add throw ArgumentException.
		/// </summary>
		public SortedDictionary<string, uint> GetFsList(string directory )
		{
			byte result = 0;
			byte offset = 0;
			SortedDictionary<string, uint> files = new SortedDictionary<string, uint>();
			do 
			{
				// The first request carries 0 and every later request carries 1.
				RtpFrame frame = new RtpFrame(msgFormatLoader, "FS-LIST-CMD", getNextSequenceNum(), offset, directory);
				offset = 1;
				RtpFrame resFrame = sendFrame(frame, 60000);
				checkResultMsg(resFrame);
				byte[] buffer = resFrame.GetBodyField<byte[]>("DATA-FLD");
				result = resFrame.GetBodyField<byte>("RESULT-FLD");

				int i = 0;
				int start = i;
				// Each entry is a UTF-8 name, a zero byte and a 4-byte little-endian size. Bytes
				// 'a','b',0,0x10,0,0,0 give "ab" with size 16. Trailing bytes with no zero
				// terminator are ignored.
				while (i < buffer.Length) 
				{
					if (buffer[i] == 0) 
					{
						// The terminator needs four more bytes after it. If i + 4 reaches the
						// buffer length, the size is incomplete and parsing stops with an
						// exception.
						if (i + 4 >= buffer.Length)
							throw new OperationProtocolException("File list entry without complete size field");
						string fileName = UTF8Encoding.UTF8.GetString(buffer, start, i - start );
						uint fileSize = (uint)(buffer[i+1] + (buffer[i+2] << 8) + (buffer[i+3] << 16) + (buffer[i+4] << 24));
						files.Add(fileName, fileSize);
						// Skips the terminator and the four size bytes, so the next name starts
						// right after them.
						i+=5;
						start = i;
					}
					else
					{
						i++;
					}
				}
			}
			while (result == (byte)RtpResultCode.RTP_RESULT_CODE_SUCCESS_PARTIAL);
			return files;
  		}

		/// <summary>
		/// Reads in 4000-byte chunks, advancing the offset by the requested size rather than by the
		/// bytes received, until the result is not PARTIAL. The returned stream is positioned at its
		/// start.
		/// </summary>
		public System.IO.Stream FsReadFile( string name )
		{
			byte[] buffer = null;
			uint offset = 0;
			uint chunkSize = 4000;
			uint fileId = 0;
			bool fileOpened = false;
			byte result = 0;
			MemoryStream stream = new MemoryStream() ;
			try 
			{
				// Opens with two zero uints and a zero-terminated name.
				RtpFrame frame = new RtpFrame(msgFormatLoader, "FS-OPEN-CMD", getNextSequenceNum(), (uint)0, (uint)0, name + "\0");
				RtpFrame resFrame = sendFrame(frame, 60000);
				checkResultMsg(resFrame);

				fileId = resFrame.GetBodyField<uint>("ID-FLD");
				fileOpened = true;
				do
				{
					frame = new RtpFrame(msgFormatLoader, "FS-READ-CMD", getNextSequenceNum(), fileId, offset, chunkSize);
					resFrame = sendFrame(frame, 60000);
					checkResultMsg(resFrame);
					buffer = resFrame.GetBodyField<byte[]>("DATA-FLD");
					result = resFrame.GetBodyField<byte>("RESULT-FLD");

					// Every chunk received, of whatever length, is appended in the order the
					// replies arrive.
					stream.Write(buffer, 0, buffer.Length);
					offset += chunkSize;
				}
				while( result == (byte)RtpResultCode.RTP_RESULT_CODE_SUCCESS_PARTIAL );
			}
			catch(Exception rtpException)
			{
				throw new Exception("Error reading file", rtpException);
			}
			finally
			{
				// The close is sent only when the open succeeded. If the close itself fails, its
				// exception leaves the finally block and replaces any exception that was already
				// propagating.
				if (fileOpened)
				{
					RtpFrame frame = new RtpFrame(msgFormatLoader, "FS-CLOSE-CMD", getNextSequenceNum(), fileId);
					RtpFrame resFrame = sendFrame(frame, 60000);
					checkResultMsg(resFrame);
				}
			}						
			// Rewound so the caller can read the whole file from the start.
			stream.Position = 0;
			return stream;
		}

		/// <summary>
		/// Opens the destination with the stream's length and mode value 2, writes 4000-byte chunks
		/// at their stream offsets, then closes the file. A null stream makes the method return
		/// without sending anything. The stream must support Length and setting Position.
		/// </summary>
		public void FsWriteFile( Stream stream, string destination )
		{
			int chunkSize = 4000;
			byte[] data = new byte[chunkSize];
			int length = 0;
			uint fileId = 0;
			try 
			{
				
				if (stream!=null) 
				{
					

					RtpFrame frame = new RtpFrame(msgFormatLoader, "FS-OPEN-CMD", getNextSequenceNum(), (uint)stream.Length, (uint)2, destination + "\0");
					RtpFrame resFrame = sendFrame(frame, 60000);
					checkResultMsg(resFrame);

					fileId = resFrame.GetBodyField<uint>("ID-FLD");

					stream.Position=0;
					bool lastBlock = false;
					while (!lastBlock) 
					{
						// The chunk's offset is taken before reading, so each write names where
						// its bytes belong in the destination.
						uint chunkStart = (uint)stream.Position;
						length = stream.Read(data, 0, chunkSize);
						// Any read shorter than 4000 bytes is taken as the last chunk. A stream of
						// exactly 8000 bytes ends with an empty write.
						if (length!=chunkSize) 
						{
							byte[] lastChunkLengthCorrect = new byte[length];
							Array.Copy(data, 0,lastChunkLengthCorrect,0, length);
							data = lastChunkLengthCorrect;
							lastBlock = true;
						}
						frame = new RtpFrame(msgFormatLoader, "FS-WRITE-CMD", getNextSequenceNum(), fileId, chunkStart, data);
						resFrame = sendFrame(frame, 60000);
						checkResultMsg(resFrame);
					}

					// The close is only reached on the success path, so no close is sent after a
					// step throws.
					frame = new RtpFrame(msgFormatLoader, "FS-CLOSE-CMD", getNextSequenceNum(), fileId);
					resFrame = sendFrame(frame, 60000);
					checkResultMsg(resFrame);
				}
			
			}
			catch(Exception e)
			{
				throw new Exception("Error occured sending file", e);
			}
		}
		
		public void FsDelete( string name )
		{
			// File-system commands get a fixed 60-second wait instead of SyncTimeout.
			RtpFrame frame = new RtpFrame(msgFormatLoader, "FS-DELETE-CMD", getNextSequenceNum(), name);
			RtpFrame resFrame = sendFrame(frame, 60000);
			checkResultMsg(resFrame);
		}

		public void FsFormat()
		{
			RtpFrame frame = new RtpFrame(msgFormatLoader, "FS-FORMAT-CMD", getNextSequenceNum());
			RtpFrame resFrame = sendFrame(frame, 60000);
			checkResultMsg(resFrame);

		}
		
		public void FsReload( byte index )
		{
			RtpFrame frame = new RtpFrame(msgFormatLoader, "FS-RELOAD-CMD", getNextSequenceNum(), index);
			RtpFrame resFrame = sendFrame(frame, 60000);
			checkResultMsg(resFrame);
		}

		public void LoadTest( byte cmd, uint loop, uint delay, uint task, uint stack )
		{
			// The five values go out in the order given.
			RtpFrame frame = new RtpFrame(msgFormatLoader, "LOAD-TEST-CMD", getNextSequenceNum(), cmd, loop, delay, task, stack);
			RtpFrame resFrame = sendFrame(frame, 60000);
			checkResultMsg(resFrame);
		}
		
		/// <summary>
		/// Both success and partial success pass here, so the looping callers check for partial
		/// success themselves. Any other code throws OperationTerminalException carrying the code
		/// and its text from getMessageForRtpResult.
		/// </summary>
		private void checkResultMsg(RtpFrame msg)
		{
			byte resultCode = msg.GetBodyField<byte>("RESULT-FLD");
			switch(resultCode)
			{
				case (byte)RtpResultCode.RTP_RESULT_CODE_SUCCESS:
				case (byte)RtpResultCode.RTP_RESULT_CODE_SUCCESS_PARTIAL:
					return;
				default:
					throw new OperationTerminalException("Terminal Msg : " + getMessageForRtpResult(resultCode), resultCode);
			}
		}
		
		/// <summary>
		/// Receives incoming frames and runs on whatever thread calls it. Event frames are matched
		/// by message name, and a name that matches nothing is ignored. Other frames go to the
		/// listener registered under their sequence number.
		/// </summary>
		internal void OnFrameReceived(RtpFrame frame)
		{
			// lets check for events first
			if(frame.RtpHeader.FrameType == MsgType.EVENT)
			{
				// its a scan 2 event
				if(frame.RtpHeader.Definition.Name.Equals("SCAN-CARD-EVT2"))
				{
					byte resCode = frame.GetBodyField<byte>("RESULT-FLD");
					// A scan timeout fires a Timeout field event with no card type and no card
					// info.
					if(resCode == (byte)RtpResultCode.RTP_RESULT_CODE_ERROR_COMMAND_TIMEOUT)
					{
						handler.fireFieldEvent(this, FieldEventType.Timeout, NfcCardType.None, null);
						return;
					}
					else if(resCode == (byte)RtpResultCode.RTP_RESULT_CODE_SUCCESS)
					{
						// An unknown card code throws OperationProtocolException out of
						// OnFrameReceived, and no event fires.
						NfcCardType type = getNfcCardTypeForOrdinalPN532(frame.GetBodyField<byte>("CARD-FLD"));
						
						handler.fireFieldEvent(this, FieldEventType.Activated, type, null);
						return;
					}
					else
					{
						// After logging, the frame falls through the later name checks. None of
						// them match, so no event fires.
						Trace.WriteLine("Recieved SCAN-CARD-EVT2 with unexpected reuslt code " + resCode);
					}
				}
				
				// its a scan event
				if(frame.RtpHeader.Definition.Name.Equals("SCAN-CARD-EVT"))
				{
					// This conversion runs before the try, so an unknown card ordinal throws out
					// of OnFrameReceived instead of only being logged.
					NfcCardType type = getNfcCardTypeForOrdinal(frame.GetBodyField<byte>("CARD-FLD"));
					NfcCardInfo info = null;
					
					try {
						
						BinaryReader reader = new BinaryReader(new MemoryStream(frame.GetBodyField<byte[]>("CARD-INFO-FLD")));
						// Type A and Mifare share one layout: the SAK byte, a classic flag, 2
						// bytes, a length-prefixed UID and a length-prefixed ATS or ATQB. Type B
						// reads a length byte that is passed through as is, then a length-prefixed
						// PUPI and a length-prefixed UID.
						switch(type)
						{
						case NfcCardType.Iso14443A:
						case NfcCardType.Mifare:
							byte sak = reader.ReadByte();
						
							bool mifareClassic = reader.ReadBoolean();
						
							byte[] uid = new byte[2];
							reader.Read (uid, 0, 2);
							byte uidLength = reader.ReadByte();
							byte[] appdata = new byte[uidLength];
							reader.Read(appdata, 0, uidLength);
							byte ats_or_atqb_length = reader.ReadByte();
							byte[] ats_or_atqb = new byte[ats_or_atqb_length];
							reader.Read (ats_or_atqb, 0, ats_or_atqb_length);
						
							info = new NfcTypeACardInfo(type, sak, uid, appdata, ats_or_atqb, mifareClassic);
							break;
						case NfcCardType.Iso14443B:
							byte atqb_ats_length = reader.ReadByte();
							byte atqb_ats_resp = reader.ReadByte();
						
							byte[] pupi = new byte[atqb_ats_resp];
							reader.Read (pupi, 0, atqb_ats_resp);
						
							byte uidsz = reader.ReadByte();
							byte[] uidMore = new byte[uidsz];
							reader.Read(uidMore, 0, uidsz);
						
							info = new NfcTypeBCardInfo(NfcCardType.Iso14443B, atqb_ats_length, uidMore, pupi);
							break;
						default:
							// Other card types throw here, and the catch below turns that into a
							// null info.
							throw new NotSupportedException("Card types other than Mifare, Type A or Type B are not supported.");
						}
					} 
					catch (Exception) 
					{
						// Any parse failure leaves info null because it is assigned only at the
						// end of each case. The Activated event still fires with the card type.
						Trace.WriteLine("Cannot parse card info from event structure. Terminal does not support this!.");
					}

					handler.fireFieldEvent(this, FieldEventType.Activated, type, info);
					return;
				}
				
				// its a heart beat event
				if(frame.RtpHeader.Definition.Name.Equals("HEART-BEAT-EVT"))
				{
					// Each heart-beat replaces the stored serial number, even one set by
					// GetInitialSerialNumber.
					this.serialNumber = frame.GetBodyField<string>("SERIAL-FLD");
					
					handler.fireHeartBeatEvent(this);
					return;
				}
				
				// its a menu event
				if(frame.RtpHeader.Definition.Name.Equals("SHOW-MENU-EVT"))
				{
					handler.fireMenuEvent(this, frame.GetBodyField<byte>("MENU-ID-FLD"), frame.GetBodyField<byte>("MENU-ENTRY-FLD"));
					return;
				}
				
				// its a key event
				if(frame.RtpHeader.Definition.Name.Equals("KEY-EVENT-EVT"))
				{
					// only interested in key pressed value currently
					if(frame.GetBodyField<byte>("PRESSED-FLD") == 1)
						handler.fireKeyEvent(this, this.convertOrdinalToKey(frame.GetBodyField<byte>("KEY-FLD")));
					return;
				}
				
				// its an emv transaction event
				if(frame.RtpHeader.Definition.Name.Equals("EMV-TRANSACTION-EVT"))
				{
					byte[] resultData = null;
					try
					{
						// A missing or unreadable TLV field results in null data, not an error.
						resultData = frame.GetBodyField<byte[]>("TLV-FLD");
					}catch(Exception	)
					{
						resultData = null;
					}
					
					// A status the converter does not know throws, so no event fires.
					handler.fireEmvEvent(this, this.convertOrdinalToEmvTxnStatus(frame.GetBodyField<byte>("RESULT-FLD")), resultData);
					return;
				}
				
				// its an emv icr transaction event
				if(frame.RtpHeader.Definition.Name.Equals("EMV-ICR-TRANSACTION-EVT"))
				{
					byte[] resultData = null;
					try
					{
						resultData = frame.GetBodyField<byte[]>("TLV-FLD");
					}catch(Exception	)
					{
						resultData = null;
					}
					
					handler.fireEmvIcrEvent(this, this.convertOrdinalToEmvTxnStatus(frame.GetBodyField<byte>("RESULT-FLD")), resultData);
					return;
				}
				
				// its an emv icr online cmd for online PIN
				if(frame.RtpHeader.Definition.Name.Equals("EMV-ICR-ONLINE-EVT"))
				{
					byte[] resultData = null;
					try
					{
						resultData = frame.GetBodyField<byte[]>("TLV-FLD");
					}catch(Exception	)
					{
						resultData = null;
					}
					
					handler.fireEmvIcrOnlineEvent(this, resultData);
					return;
				}
				
				// its an emv dte transaction event
				if(frame.RtpHeader.Definition.Name.Equals("EMV-DTE-TRANSACTION-EVT"))
				{
					byte[] resultData = null;
					try
					{
						resultData = frame.GetBodyField<byte[]>("TLV-FLD");
					}catch(Exception)
					{
						resultData = null;
					}
					
					// The DTE event passes the raw result byte without converting it to a status
					// type.
					handler.fireEmvDteEvent(this, frame.GetBodyField<byte>("RESULT-FLD"), resultData);
					return;
				}
				
				// its a payment event
				if(frame.RtpHeader.Definition.Name.Equals("PAYMENT-EVT"))
				{
					// Both 0 and 22 map to PaymentSuccess. Unknown statuses throw.
					handler.firePayEvent(this, this.convertOrdinalToPayStatus(frame.GetBodyField<byte>("STATUS-FLD")));
					return;
				}
				
				// its a finger capture event
				if(frame.RtpHeader.Definition.Name.Equals("FINGER-CAPTURE-EVT"))
				{
					FingerPTBIR template = null;
					// A template is parsed only when the status is 0; for any other status, null
					// is passed on.
					if(frame.GetBodyField<int>("STATUS-FLD") == 0)
					{
						// The fixed header is 16 bytes, read little-endian: int32, two bytes, two
						// int16, an sbyte, a byte and an int32.
						BinaryReader reader = new BinaryReader(new MemoryStream(frame.GetBodyField<byte[]>("TEMPLATE-FLD")));
						int bdb = reader.ReadInt32();
						byte bfmt = reader.ReadByte();
						byte pt = reader.ReadByte();
						short w = reader.ReadInt16();
						short h = reader.ReadInt16();
						sbyte pitch = reader.ReadSByte();
						byte op = reader.ReadByte();
						int extlen = reader.ReadInt32();

						byte[] ext = null;
						// bdb counts the header too, so the extension is bdb minus 16 bytes,
						// capped at what remains. With bdb 100 and 50 bytes left, ext gets 50
						// bytes.
						if (bdb > 16) {
							int available = (int)(reader.BaseStream.Length - reader.BaseStream.Position);
							ext = reader.ReadBytes(Math.Min(bdb-16, available));
						}
							

						template = new FingerPTBIR(bdb, bfmt, pt, w, h, pitch, op, extlen, ext);
					}
					
					handler.fireFingerEvent(this, frame.GetBodyField<byte>("RESULT-FLD"), frame.GetBodyField<int>("STATUS-FLD"), template);
					return;
				}
			}
			// its either a command response or an unsolicited message for the terminal client
			else
			{
				RtpCompletionListener listener;
				// TryRemove takes the listener out before running it. A second reply with the same
				// number finds nothing and is dropped.
				if(delegateMap.TryRemove(frame.RtpHeader.SequenceNum, out listener))
					listener(this, frame);
			}
		}
		
		/// <summary>
		/// Registers the listener under the frame's sequence number before sending, so a fast reply
		/// always finds it. The sequence number is a byte, so it wraps after 256 commands; the new
		/// listener then replaces one still pending under that number, e.g. after a timeout.
		/// </summary>
		private void sendFrame(RtpFrame cmdFrame, RtpCompletionListener completionDelegate)
		{
			delegateMap[cmdFrame.RtpHeader.SequenceNum] = completionDelegate;
			// If SendMessage throws, the listener stays in the map under that number.
			handler.SendMessage(token, cmdFrame);
		}
		
		/// <summary>
		/// Blocks the caller until the listener records the reply and signals, or until millis runs
		/// out. A reply that arrives before Wait is called has already set the event, so Wait
		/// returns at once.
		/// </summary>
		private RtpFrame sendFrame(RtpFrame frame, int millis)
		{
			CountdownEvent waitEvent = new CountdownEvent(1);
			RtpFrame result = null;
			RtpCompletionListener listener = (t, x) => {
				result = x;
				waitEvent.Signal();
			};
			
			sendFrame(frame, listener);
			// After a timeout the listener is still registered. If the reply comes later, it is
			// stored in the abandoned local variable and discarded.
			if(!waitEvent.Wait(millis))
				throw new OperationTimeoutException("Timeout while waiting for response.");
			return result;
		}
		
		private byte getNextSequenceNum()
		{
			// Counting starts at -1, so the first number is 0 and the 257th is 0 again. When the
			// int passes int.MaxValue it wraps to int.MinValue, whose low byte is 0, so the byte
			// sequence stays continuous.
			return (byte)Interlocked.Increment(ref nextSequenceNum);
		}
		
		/// <summary>
		/// Turns a result code into the text used in exception messages; codes not listed give
		/// "Unknown error code".
		/// </summary>
		private String getMessageForRtpResult(byte code)
		{
			switch(code)
			{
				case ((byte)RtpResultCode.RTP_RESULT_CODE_SUCCESS): return "Command OK";
				case ((byte)RtpResultCode.RTP_RESULT_CODE_FAILURE): return "Command not OK";
				case ((byte)RtpResultCode.RTP_RESULT_CODE_ERROR_AUTHENTICATION): return "Command encrypted with incorrect key";
				case ((byte)RtpResultCode.RTP_RESULT_CODE_ERROR_UNKNOWN_COMMAND): return "Command not known";
				case ((byte)RtpResultCode.RTP_RESULT_CODE_ERROR_INVALID_PARAMETER): return "Command parameter error";
				case ((byte)RtpResultCode.RTP_RESULT_CODE_ERROR_CYCLICAL_CHECK): return "Command CRC32 error";
				case ((byte)RtpResultCode.RTP_RESULT_CODE_ERROR_UNEXPECTED_COMMAND): return "Expected command but received message";
				case ((byte)RtpResultCode.RTP_RESULT_CODE_ERROR_INVALID_LENGTH): return "Invalid length";
				case ((byte)RtpResultCode.RTP_RESULT_CODE_ERROR_UNKNOWN_APP_ID): return "Application id not known";
				case ((byte)RtpResultCode.RTP_RESULT_CODE_ERROR_NOT_AVAILABLE): return "Sub-command not available";
				case ((byte)RtpResultCode.RTP_RESULT_CODE_SUCCESS_PARTIAL): return "Command failed to complete. Partial result returned";
				case ((byte)RtpResultCode.RTP_RESULT_CODE_ERROR_COMMAND_TIMEOUT): return "Command timeout";
				case ((byte)RtpResultCode.RTP_RESULT_CODE_ERROR_INVALID_STATE): return "Terminal is not in correct state for command.";
				case ((byte)RtpResultCode.RTP_RESULT_CODE_ERROR_COMMAND_FAILED): return "Command specific failure";
				case ((byte)RtpResultCode.RTP_RESULT_CODE_ERROR_INVALID_CARD): return "NFC Card invalid";
				case ((byte)RtpResultCode.RTP_RESULT_CODE_ERROR_COMMAND_CANCELLED): return "Command was canceled";
				case ((byte)RtpResultCode.RTP_RESULT_CODE_ERROR_INVALID_MONEY_AMOUNT): return "Invalid amount of money entered";
				case ((byte)RtpResultCode.RTP_RESULT_CODE_SCAN): return "Scanning...";
				case ((byte)RtpResultCode.RTP_RESULT_CODE_MISSING_SAM): return "No valid SAM placed for current payment scheme";
				case ((byte)RtpResultCode.RTP_RESULT_CODE_CARD_FOUND): return "Card found";
				case ((byte)RtpResultCode.RTP_RESULT_CODE_NO_CARD): return "No valid tag found";
				case ((byte)RtpResultCode.RTP_RESULT_CODE_TRANSACTION): return "Start transaction";
				case ((byte)RtpResultCode.RTP_RESULT_CODE_PAYMENT_SUCCESS): return "Payment success";
				case ((byte)RtpResultCode.RTP_RESULT_CODE_PAYMENT_BUFFERED): return "Payment buffered";
				case ((byte)RtpResultCode.RTP_RESULT_CODE_PAYMENT_FAILED): return "Payment failed";
				case ((byte)RtpResultCode.RTP_RESULT_CODE_BALANCE_FAILED): return "Balance failed";
				case ((byte)RtpResultCode.RTP_RESULT_CODE_BALANCE_SUCCESS): return "Balance succeeded";
				case ((byte)RtpResultCode.RTP_RESULT_CODE_AUTH_FAILED): return "Failed to authenticate card";
				case ((byte)RtpResultCode.RTP_RESULT_CODE_TRANSACTION_PENDING): return "Transaction is pending";
				case ((byte)RtpResultCode.RTP_RESULT_CODE_CALLBACK_MENU_TRIGGERED): return "Menu callback triggered";
				case ((byte)RtpResultCode.RTP_RESULT_CODE_ERROR_HASH): return "Hash failed";
			}
			
			return "Unknown error code";
		}
		
		/// <summary>
		/// Iso maps to 0; the fixed voltages map to 1, 3 and 5. Any other value throws
		/// ArgumentException.
		/// </summary>
		private byte getOrdinalForSamVoltage(SamSlotVoltage voltage)
		{
			switch(voltage)
			{
				case SamSlotVoltage.Iso    : return 0;
				case SamSlotVoltage.Fixed_1v8: return 1;
				case SamSlotVoltage.Fixed_3v : return 3;
				case SamSlotVoltage.Fixed_5v : return 5;
			}
			
			throw new ArgumentException("Unknown value for voltage : " + voltage);
		}
		
		/// <summary>
		/// Customer maps to 0 and Retailer to 1; anything else throws ArgumentException before the
		/// caller sends a frame.
		/// </summary>
		private byte getOrdinalForDisplay(Display display)
		{
			switch(display)
			{
				case Display.Customer: return 0;
				case Display.Retailer: return 1;
			}
			
			throw new ArgumentException("Unknown value for display : " + display);
		}
		
		/// <summary>
		/// Uses the same 0 and 1 mapping as displays, for the two antennas.
		/// </summary>
		private byte getOrdinalForAntenna(Antenna antenna)
		{
			switch(antenna)
			{
				case Antenna.Customer: return 0;
				case Antenna.Retailer: return 1;
			}
			
			throw new ArgumentException("Unknown value for antenna : " + antenna);
		}
		
		private byte getOrdinalForIcrOnlineResult(EmvIcrOnlineResult result)
		{
			switch(result)
			{
				case EmvIcrOnlineResult.Approved: return 1;
				case EmvIcrOnlineResult.Declined: return 2;
			}
			
			throw new ArgumentException("Unknown value for display : " + result);
		}
		
		/// <summary>
		/// Code 5 and anything above 9 have no mapping and throw OperationProtocolException.
		/// </summary>
		private NfcCardType getNfcCardTypeForOrdinal(byte code)
		{
			switch(code)
			{
				case 1 : return NfcCardType.Iso14443A;
				case 2 : return NfcCardType.Iso14443B;
				case 3 : return NfcCardType.Felica;
				case 4 : return NfcCardType.Iso15693;
				case 6 : return NfcCardType.I18000P3M3;
				case 7 : return NfcCardType.I18092MPI;
				case 8 : return NfcCardType.I18092MPT;
				case 9 : return NfcCardType.Mifare;
			}
			
			throw new OperationProtocolException("Unknown ordinal " + code + " for NFC card type.");
		}
		
		/// <summary>
		/// Two codes both map to Felica. Codes not listed throw.
		/// </summary>
		private NfcCardType getNfcCardTypeForOrdinalPN532(byte code)
		{
			switch(code)
			{
				case 0x20: return NfcCardType.Iso14443A;
				case 0x23: return NfcCardType.Iso14443B;
				case 0x11: return NfcCardType.Felica;
				case 0x12: return NfcCardType.Felica;
				case 0x10: return NfcCardType.Mifare;
			}
			
			throw new OperationProtocolException("Unknown ordinal " + code + " for NFC card type.");
		}
		
		/// <summary>
		/// Translates the status byte of EMV and EMV ICR transaction events; any value not listed
		/// throws OperationProtocolException.
		/// </summary>
		private EmvTxnStatusType convertOrdinalToEmvTxnStatus(byte status)
		{
			switch(status)
			{
				case 0  : return EmvTxnStatusType.Approved;
				case 1  : return EmvTxnStatusType.Error;
				case 10 : return EmvTxnStatusType.Partial;
				case 14 : return EmvTxnStatusType.InvalidCard;
				case 15 : return EmvTxnStatusType.Canceled;
				case 20 : return EmvTxnStatusType.NoCard;
				case 21 : return EmvTxnStatusType.CardRead;
				case 24 : return EmvTxnStatusType.Declined;
			}
			
			throw new OperationProtocolException("Unknown ordinal " + status + " for Emv Txn Status.");
		}
		
		/// <summary>
		/// 0 to 9 are digits, and 10 to 18 are the comma, the three function keys, cancel, stop,
		/// menu, help and OK.
		/// </summary>
		private TerminalButton convertOrdinalToKey(byte key)
		{
			switch(key)
			{
				case  0 : return TerminalButton.Num_0;
				case  1 : return TerminalButton.Num_1;
				case  2 : return TerminalButton.Num_2;
				case  3 : return TerminalButton.Num_3;
				case  4 : return TerminalButton.Num_4;
				case  5 : return TerminalButton.Num_5;
				case  6 : return TerminalButton.Num_6;
				case  7 : return TerminalButton.Num_7;
				case  8 : return TerminalButton.Num_8;
				case  9 : return TerminalButton.Num_9;
				case 10 : return TerminalButton.Comma;
				case 11 : return TerminalButton.Fn1;
				case 12 : return TerminalButton.Fn2;
				case 13 : return TerminalButton.Fn3;
				case 14 : return TerminalButton.Cancel;
				case 15 : return TerminalButton.Stop;
				case 16 : return TerminalButton.Menu;
				case 17 : return TerminalButton.Help;
				case 18 : return TerminalButton.Ok;
			}
			
			throw new OperationProtocolException("Invalid key id " + key);
		}
		
		/// <summary>
		/// Translates the PAYMENT-EVT status byte; two codes lead to PaymentSuccess, and unlisted
		/// codes throw OperationProtocolException.
		/// </summary>
		private PaymentStatusType convertOrdinalToPayStatus(byte status)
		{
			switch(status)
			{
				case 0  : return PaymentStatusType.PaymentSuccess;
				case 17 : return PaymentStatusType.ScanCard;
				case 19 : return PaymentStatusType.CardFound;
				case 21 : return PaymentStatusType.Transaction;
				case 22 : return PaymentStatusType.PaymentSuccess;
				case 26 : return PaymentStatusType.BalanceSuccess;
				case 23 : return PaymentStatusType.Buffered;
				case 12 : return PaymentStatusType.InvalidState;
				case 18 : return PaymentStatusType.MissingSam;
				case 14 : return PaymentStatusType.InvalidCard;
				case 20 : return PaymentStatusType.NoCard;
				case 15 : return PaymentStatusType.Cancelled;
				case 24 : return PaymentStatusType.PaymentFailed;
				case 25 : return PaymentStatusType.BalanceFailed;
			}
			
			throw new OperationProtocolException("Invalid key id " + status);
		}
	}
}
