namespace Zalmetix.RTP.Native
{
  /// <summary>
  /// Event handler for the pay event of a terminal.
  /// </summary>
  public delegate void PayEvent(RtpTerminalPool sender, ITerminal terminal, PaymentStatusType status);
}
