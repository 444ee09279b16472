namespace Zalmetix.RTP.Native
{
  /// <summary>
  /// Event handler for the key button event of a terminal.
  /// </summary>
  public delegate void ButtonEvent(RtpTerminalPool sender, ITerminal terminal, TerminalButton button);
}
