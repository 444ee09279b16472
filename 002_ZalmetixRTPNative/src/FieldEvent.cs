namespace Zalmetix.RTP.Native
{
  /// <summary>
  /// Event handler for the a NFC field (Contactless Card) event.
  /// </summary>
  public delegate void FieldEvent(RtpTerminalPool sender, ITerminal terminal, FieldEventType type, NfcCardType cardType, NfcCardInfo cardInfo);
}
