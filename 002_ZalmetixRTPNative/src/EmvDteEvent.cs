namespace Zalmetix.RTP.Native
{
  /// <summary>
  /// The EMV Digital Terminal Extension (DTE) interface event.
  /// </summary>
  public delegate void EmvDteEvent(RtpTerminalPool sender, ITerminal terminal, byte status, byte[] tlv);
}
