namespace Zalmetix.RTP.Native
{
  /// <summary>
  /// The information read from a contactless card.
  /// </summary>
  public class NfcCardInfo
  {
    /// <summary> Creates the card information for a card type. </summary>
    public NfcCardInfo(NfcCardType cardType)
    {
      CardType = cardType;
    }

    /// <summary> The NFC card type. </summary>
    public NfcCardType CardType { get; private set; }
  }
}
