using System;
using System.Collections.Generic;
using System.IO;
namespace Zalmetix.RTP.Native
{
  /// <summary>
  /// Represents an interface for the terminal to implement.
  /// </summary>
  public interface ITerminal
  {
    /// <summary>
    /// Gets or sets the synchronise timeout.
    /// </summary>
    /// <value>The synchronise timeout.</value>
    int SyncTimeout { get; set; }
    
    /// <summary>
    /// Gets the serial number.
    /// </summary>
    /// <value>The serial number.</value>
    string SerialNumber { get; }
    
    /// <summary>
    /// Gets the version.
    /// </summary>
    /// <returns>The version.</returns>
    /// <param name="opt">Opt.</param>
    string GetVersion(byte opt = 0);
    
    /// <summary>
    /// Gets the status.
    /// </summary>
    /// <returns>The status.</returns>
    string GetStatus();
    
    /// <summary>
    /// Firmwares the upgrade.
    /// </summary>
    /// <param name="filename">Filename.</param>
    void FirmwareUpgrade(string filename);
    
    /// <summary>
    /// Firmwares the cancel.
    /// </summary>
    void FirmwareCancel();
    
    /// <summary>
    /// Configs the update.
    /// </summary>
    /// <param name="filename">Filename.</param>
    /// <param name="index">Index.</param>
    void ConfigUpdate(string filename, int index);
    
    /// <summary>
    /// Sets the display message.
    /// </summary>
    /// <param name="display">Display.</param>
    /// <param name="displayString">Display string.</param>
    void SetDisplayMessage(Display display, string displayString);
    
    /// <summary>
    /// Sets the display menu.
    /// </summary>
    /// <param name="display">Display.</param>
    /// <param name="menu">Menu.</param>
    void SetDisplayMenu(Display display, MenuLayout menu);
    
    /// <summary>
    /// Clears the display.
    /// </summary>
    /// <param name="display">Display.</param>
    void ClearDisplay(Display display);
    
    /// <summary>
    /// Enables the key events.
    /// </summary>
    void EnableKeyEvents();
    
    /// <summary>
    /// Disables the key events.
    /// </summary>
    void DisableKeyEvents();
    
    /// <summary>
    /// Plaies the buzzer.
    /// </summary>
    /// <param name="pattern">Pattern.</param>
    void PlayBuzzer(BuzzerPattern[] pattern);
    
    /// <summary>
    /// Plaies the leds.
    /// </summary>
    /// <param name="pattern">Pattern.</param>
    void PlayLeds(LedPattern[] pattern);
    
    /// <summary>
    /// Scans the card.
    /// </summary>
    /// <param name="mifareMode">If set to <c>true</c> mifare mode.</param>
    /// <param name="timeout">Timeout.</param>
    void ScanCard(bool mifareMode, uint timeout);
    
    /// <summary>
    /// Scans the card.
    /// </summary>
    /// <param name="type">Type.</param>
    /// <param name="timeout">Timeout.</param>
    void ScanCard(uint type, uint timeout);
    
    /// <summary>
    /// Exchanges the PICC apdu.
    /// </summary>
    /// <returns>The PICC apdu.</returns>
    /// <param name="apdu">Apdu.</param>
    byte[] ExchangePICCApdu(byte[] apdu);
    
    /// <summary>
    /// Gets the type ACC ard info.
    /// </summary>
    /// <returns>The type ACC ard info.</returns>
    NfcTypeACardInfo GetTypeACardInfo();
    
    /// <summary>
    /// Gets the type BC ard info.
    /// </summary>
    /// <returns>The type BC ard info.</returns>
    NfcTypeBCardInfo GetTypeBCardInfo();
    
    /// <summary>
    /// Cancels the scan.
    /// </summary>
    void CancelScan();
    
    /// <summary>
    /// Sets the mifare sector keys.
    /// </summary>
    /// <param name="sectorKeys">Sector keys.</param>
    /// <param name="isKeyA">If set to <c>true</c> is key a.</param>
    void SetMifareSectorKeys(MifareSectorKeys[] sectorKeys, bool isKeyA);
    
    /// <summary>
    /// Reads the mifare blocks.
    /// </summary>
    /// <returns>The mifare blocks.</returns>
    /// <param name="blockList">Block list.</param>
    MifareBlockData[] ReadMifareBlocks(byte[] blockList);
    
    /// <summary>
    /// Writes the mifare blocks.
    /// </summary>
    /// <param name="blockData">Block data.</param>
    void WriteMifareBlocks(MifareBlockData[] blockData);
    
    /// <summary>
    /// Gets the settings.
    /// </summary>
    /// <returns>The settings.</returns>
    /// <param name="aid">Aid.</param>
    string GetSettings(uint aid);
    
    /// <summary>
    /// Sets the settings.
    /// </summary>
    /// <param name="xml">Xml.</param>
    void SetSettings(string xml);
    
    /// <summary>
    /// Gets the date time.
    /// </summary>
    /// <returns>The date time.</returns>
    uint GetDateTime();
    
    /// <summary>
    /// Sets the date time.
    /// </summary>
    /// <param name="unixTimestamp">Unix timestamp.</param>
    void SetDateTime(uint unixTimestamp);
    
    /// <summary>
    /// Restart this instance.
    /// </summary>
    void Restart();

	// SAM slot usage
    /// <summary>
    /// Powers the on SAM.
    /// </summary>
    /// <returns>The on SAM.</returns>
    /// <param name="samSlotId">Sam slot identifier.</param>
    /// <param name="voltage">Voltage.</param>
    byte[] PowerOnSAM(uint samSlotId, SamSlotVoltage voltage);
    
    /// <summary>
    /// Exchanges the SAM apdu.
    /// </summary>
    /// <returns>The SAM apdu.</returns>
    /// <param name="samSlotId">Sam slot identifier.</param>
    /// <param name="apdu">Apdu.</param>
    byte[] ExchangeSAMApdu(uint samSlotId, byte[] apdu);
    
    /// <summary>
    /// Powers the off SAM.
    /// </summary>
    /// <param name="samSlotId">Sam slot identifier.</param>
    void PowerOffSAM(uint samSlotId);
    
    /// <summary>
    /// Echo the specified echoBytes.
    /// </summary>
    /// <param name="echoBytes">Echo bytes.</param>
    byte[] Echo(byte[] echoBytes);

  	// Device specific messages
    /// <summary>
    /// Gets the token.
    /// </summary>
    /// <param name="timeout">Timeout.</param>
    void GetToken(uint timeout);

    /// <summary>
    /// Pays the specified cents and timeout.
    /// </summary>
    /// <param name="cents">Cents.</param>
    /// <param name="timeout">Timeout.</param>
    void DoPayment(uint cents, uint timeout);

    /// <summary>
    /// Gets the balance.
    /// </summary>
    /// <param name="timeout">Timeout.</param>
    void GetBalance(uint timeout);

    /// <summary>
    /// Aborts the payment.
    /// </summary>
    void AbortPayment();

    /// <summary>
    /// Gets the buffer info.
    /// </summary>
    /// <returns>The buffer info.</returns>
    /// <param name="start">Start.</param>
    /// <param name="end">End.</param>
    BufferInfo GetBufferInfo(DateTime start, DateTime end);

    /// <summary>
    /// Lasts the transaction status.
    /// </summary>
    byte LastTransactionStatus();

    /// <summary>
    /// Disconnect the specified pause.
    /// </summary>
    /// <returns>The disconnect.</returns>
    /// <param name="pause">If set to <c>true</c> pause.</param>
    void Disconnect(bool pause);

    /// <summary>
    /// Captures the finger.
    /// </summary>
    /// <param name="purpose">Purpose.</param>
    /// <param name="timeout">Timeout.</param>
    void CaptureFinger(byte purpose, int timeout);

    /// <summary>
    /// Cancels the finger.
    /// </summary>
    void CancelFinger();

    /// <summary>
    /// Emvs the transaction.
    /// </summary>
    /// <param name="tlv">Tlv.</param>
    void EmvTransaction(byte[] tlv);

    /// <summary>
    /// Emvs the data inject.
    /// </summary>
    /// <param name="tlv">Tlv.</param>
    void EmvDataInject(byte[] tlv);

    /// <summary>
    /// Emvs the icr transaction.
    /// </summary>
    /// <param name="tlv">Tlv.</param>
    void EmvIcrTransaction(byte[] tlv);

    /// <summary>
    /// Emvs the icr online command.
    /// </summary>
    /// <param name="onlineResult">Online result.</param>
    /// <param name="tlv">Tlv.</param>
    void EmvIcrOnlineCmd(EmvIcrOnlineResult onlineResult, byte[] tlv);

    /// <summary>
    /// Emvs the dte transaction.
    /// </summary>
    /// <param name="tlv">Tlv.</param>
    void EmvDteTransaction(byte[] tlv);

    /// <summary>
    /// Emvs the get torn log.
    /// </summary>
    /// <returns>The get torn log.</returns>
    /// <param name="option">Option.</param>
    byte[] EmvGetTornLog(byte option);

    /// <summary>
    /// Emvs the clearing.
    /// </summary>
    /// <param name="clearingType">Clearing type.</param>
    /// <param name="clearingRecord">Clearing record.</param>
    /// <param name="timeoutMs">Timeout ms.</param>
    void EmvClearing(byte clearingType, byte[] clearingRecord, int timeoutMs = 60000);

    /// <summary>
    /// Emvs the cancel.
    /// </summary>
    void EmvCancel();

    /// <summary>
    /// Tests the NFC.
    /// </summary>
    /// <param name="antenna">Antenna.</param>
    void TestNFC(Antenna antenna);

    /// <summary>
    /// Sets the lcd test.
    /// </summary>
    /// <param name="display">Display.</param>
    /// <param name="pattern">Pattern.</param>
    void SetLcdTest(Display display, byte pattern);

    /// <summary>
    /// Reads the eeprom.
    /// </summary>
    /// <returns>The eeprom.</returns>
    /// <param name="offset">Offset.</param>
    /// <param name="length">Length.</param>
    byte[] ReadEeprom(uint offset, uint length);

    /// <summary>
    /// Writes the eeprom.
    /// </summary>
    /// <param name="offset">Offset.</param>
    /// <param name="length">Length.</param>
    /// <param name="data">Data.</param>
    void WriteEeprom(uint offset, uint length, byte[] data);

    /// <summary>
    /// Maxes the Q test.
    /// </summary>
    void MaxQTest();

    /// <summary>
    /// Exts the socket test.
    /// </summary>
    void ExtSocketTest();

    /// <summary>
    /// Exts the flash test.
    /// </summary>
    void ExtFlashTest();

    /// <summary>
    /// MDB the test.
    /// </summary>
    void MDBTest();

    /// <summary>
    /// Sets the time.
    /// </summary>
    /// <param name="timestamp">Timestamp.</param>
    void SetTime(uint timestamp);

    /// <summary>
    /// Gets the time.
    /// </summary>
    /// <returns>The time.</returns>
    uint GetTime();

    /// <summary>
    /// Emvs the batch test.
    /// </summary>
    void EmvBatch();

    /// <summary>
    /// Pvps the read file.
    /// </summary>
    /// <returns>The read file.</returns>
    /// <param name="fileAddress">File address.</param>
    /// <param name="offset">Offset.</param>
    /// <param name="length">Length.</param>
    /// <param name="timeoutMs">Timeout ms.</param>
    byte[] PvpReadFile(byte fileAddress, uint offset, uint length, int timeoutMs=60000);
    
    /// <summary>
    /// Gets the DT Sdata.
    /// </summary>
    /// <returns>The DT Sdata.</returns>
    /// <param name="dexheader">Defheader.</param>
    string GetDTSdata(string dexheader);

    /// <summary>
    /// Enables the single test txn.
    /// </summary>
    /// <param name="hid">Hid.</param>
    void EnableSingleTestTxn(uint hid);

    /// <summary>
    /// Cleans the flash log.
    /// </summary>
    void CleanFlashLog();

    /// <summary>
    /// Gets the flash log.
    /// </summary>
    /// <returns>The flash log.</returns>
    /// <param name="offset">Offset.</param>
    /// <param name="length">Length.</param>
    string GetFlashLog(int offset, int length);

    /// <summary>
    /// Gets the flash config log.
    /// </summary>
    /// <returns>The flash config log.</returns>
    string GetFlashConfigLog();

    /// <summary>
    /// Sets the flash config log.
    /// </summary>
    /// <param name="xml">Xml.</param>
    void SetFlashConfigLog(string xml);

    /// <summary>
    /// Sets the TLV data.
    /// </summary>
    /// <param name="type">Type.</param>
    /// <param name="data">Data.</param>
    void SetTlvData(uint type, byte[] data);

    /// <summary>
    /// Gets the TLV data.
    /// </summary>
    /// <returns>The TLV data.</returns>
    /// <param name="type">Type.</param>
    byte[] GetTlvData(uint type);

    /// <summary>
    /// Gets the event data.
    /// </summary>
    /// <returns>The event data.</returns>
    byte[] GetEventData();

    /// <summary>
    /// Discards the event data.
    /// </summary>
    /// <param name="format">If set to <c>true</c> format.</param>
    void DiscardEventData(bool format);

    /// <summary>
    /// Gets the fs list.
    /// </summary>
    /// <returns>The fs list.</returns>
    /// <param name="directory">Directory.</param>
    SortedDictionary<string, uint> GetFsList(string directory);

    /// <summary>
    /// Fss the read file.
    /// </summary>
    /// <returns>The read file.</returns>
    /// <param name="name">Name.</param>
    Stream FsReadFile(string name);

    /// <summary>
    /// Fss the write file.
    /// </summary>
    /// <param name="stream">Stream.</param>
    /// <param name="destination">Destination.</param>
    void FsWriteFile(System.IO.Stream stream, string destination);

    /// <summary>
    /// Fss the delete.
    /// </summary>
    /// <param name="name">Name.</param>
    void FsDelete(string name);

    /// <summary>
    /// Fss the format.
    /// </summary>
    void FsFormat();

    /// <summary>
    /// Fss the reload.
    /// </summary>
    /// <param name="index">Index.</param>
    void FsReload(byte index);
    
    /// <summary>
    /// Sends a load test command to the terminal, passing cmd, loop, delay, task and stack through
    /// as given.
    /// </summary>
    void LoadTest(byte cmd, uint loop, uint delay, uint task, uint stack);
  }
}
