namespace Zalmetix.RTP.Native
{
  /// <summary>
  /// The EMV Integrated Chip Reader (ICR) Online event.
  /// </summary>
  public delegate void EmvIcrOnlineEvent(RtpTerminalPool sender, ITerminal terminal, byte[] tlv);
}
