using Zalmetix.RTP.Native.Impl;
using System;
namespace Zalmetix.RTP.Native
{
  /// <summary>
  /// Represents an interface for the terminal handler class to implement.
  /// </summary>
  public interface ITerminalHandler
  {

    /// <summary>
    /// Performs a ConnectionEvent on the specified type.
    /// </summary>
    /// <param name="terminal">Terminal.</param>
    /// <param name="type">Type.</param>
    void fireConnectionEvent(ITerminal terminal, ConnectEventType type);
    
    /// <summary>
    /// Performs a FieldEvent on the specified type and cardType.
    /// </summary>
    /// <param name="terminal">Terminal.</param>
    /// <param name="type">Type.</param>
    /// <param name="cardType">Card type.</param>
    /// <param name="cardInfo">Card info.</param>
    void fireFieldEvent(ITerminal terminal, FieldEventType type, NfcCardType cardType, NfcCardInfo cardInfo);
    
    /// <summary>
    /// Perofrms a FingerPrintEvent on the specifed result and status.
    /// </summary>
    /// <param name="terminal">Terminal.</param>
    /// <param name="result">Result.</param>
    /// <param name="status">Status.</param>
    /// <param name="template">Template.</param>
    void fireFingerEvent(ITerminal terminal, byte result, int status, FingerPTBIR template);
    
    /// <summary>
    /// Performs a KeyEvent on the specified button.
    /// </summary>
    /// <param name="terminal">Terminal.</param>
    /// <param name="key">Key.</param>
    void fireKeyEvent(ITerminal terminal, TerminalButton key);
    
    /// <summary>
    /// Performs a MenuEvent on the specified id and entry.
    /// </summary>
    /// <param name="terminal">Terminal.</param>
    /// <param name="id">Identifier.</param>
    /// <param name="entry">Entry.</param>
    void fireMenuEvent(ITerminal terminal, byte id, byte entry);
    
    /// <summary>
    /// Perofrms a PayEvent on the spscified status.
    /// </summary>
    /// <param name="terminal">Terminal.</param>
    /// <param name="status">Status.</param>
    void firePayEvent(ITerminal terminal, PaymentStatusType status);

    /// <summary>
    /// Perofrms a HeartBeatEvent on the spscified terminal.
    /// </summary>
    /// <param name="terminal">Terminal.</param>
    void fireHeartBeatEvent(ITerminal terminal);

    /// <summary>
    /// Perofrms a FirmwareProgressEvent on the spscified message and progress.
    /// </summary>
    /// <param name="terminal">Terminal.</param>
    /// <param name="message">Message.</param>
    /// <param name="progress">Progress.</param>
    void fireFirmwareProgressEvent(ITerminal terminal, string message, double progress);

    /// <summary>
    /// Perofrms a ConfigProgressEvent on the spscified message and progress.
    /// </summary>
    /// <param name="terminal">Terminal.</param>
    /// <param name="message">Message.</param>
    /// <param name="progress">Progress.</param>
    void fireConfigProgressEvent(ITerminal terminal, string message, double progress);

    /// <summary>
    /// Sends a message on the spscified userToken and frame.
    /// </summary>
    /// <param name="userToken">User token.</param>
    /// <param name="frame">Frame.</param>
    void SendMessage(IConnectionToken userToken, RtpFrame frame);

    /// <summary>
    /// Closes the connection on the spscified token 
    /// </summary>
    /// <param name="token">Token.</param>
    void CloseConnection(IConnectionToken token);

    /// <summary>
    /// Perofrms a EMV Event on for the specifed terminal and type.
    /// </summary>
    /// <param name="terminal">Terminal.</param>
    /// <param name="status">Status.</param>
    /// <param name="tlv">Tlv.</param>
    void fireEmvEvent(ITerminal terminal, EmvTxnStatusType status, byte[] tlv);

    /// <summary>
    /// Perofrms a EMV ICR Event on for the specifed terminal and type.
    /// </summary>
    /// <param name="terminal">Terminal.</param>
    /// <param name="status">Status.</param>
    /// <param name="tlv">Tlv.</param>
    void fireEmvIcrEvent(ITerminal terminal, EmvTxnStatusType status, byte[] tlv);

    /// <summary>
    /// Perofrms a EMV ICR Online Event on for the specifed terminal.
    /// </summary>
    /// <param name="terminal">Terminal.</param>
    /// <param name="tlv">Tlv.</param>
    void fireEmvIcrOnlineEvent(ITerminal terminal, byte[] tlv);

    /// <summary>
    /// Perofrms a EMV DTE Event on for the specifed terminal and type.
    /// </summary>
    /// <param name="terminal">Terminal.</param>
    /// <param name="status">Status.</param>
    /// <param name="tlv">Tlv.</param>
    void fireEmvDteEvent(ITerminal terminal, byte status, byte[] tlv);
  }
}
