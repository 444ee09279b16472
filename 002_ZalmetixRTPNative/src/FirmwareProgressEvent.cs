namespace Zalmetix.RTP.Native
{
  /// <summary>
  /// Firmware progress event handler
  /// </summary>
  public delegate void FirmwareProgressEvent(RtpTerminalPool sender, ITerminal terminal, string message, double progress);
}
