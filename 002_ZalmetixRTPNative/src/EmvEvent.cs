namespace Zalmetix.RTP.Native
{
  /// <summary>
  /// The EMV event.
  /// </summary>
  public delegate void EmvEvent(RtpTerminalPool sender, ITerminal terminal, EmvTxnStatusType status, byte[] tlv);
}
