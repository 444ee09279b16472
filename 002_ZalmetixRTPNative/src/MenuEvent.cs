namespace Zalmetix.RTP.Native
{
  /// <summary>
  /// Event handler for the menu event of a terminal.
  /// </summary>
  public delegate void MenuEvent(RtpTerminalPool sender, ITerminal terminal, byte id, byte entryId);
}
