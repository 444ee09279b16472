namespace Zalmetix.RTP.Native
{
  /// <summary>
  /// Event handler for the hearbeat event of a terminal.
  /// </summary>
  public delegate void HeartBeartEvent(RtpTerminalPool sender, ITerminal terminal);
}
