namespace Zalmetix.RTP.Native
{
  /// <summary>
  /// Event handler for Fingerprint event.
  /// </summary>
  public delegate void FingerPrintEvent(RtpTerminalPool sender, ITerminal terminal, byte result, int status, FingerPTBIR template);
}
