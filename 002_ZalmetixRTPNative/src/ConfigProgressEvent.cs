namespace Zalmetix.RTP.Native
{
  /// <summary>
  /// Configuration progress event handler
  /// </summary>
  public delegate void ConfigProgressEvent(RtpTerminalPool sender, ITerminal terminal, string message, double progress);
}
