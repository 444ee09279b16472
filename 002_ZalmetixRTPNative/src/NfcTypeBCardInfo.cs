namespace Zalmetix.RTP.Native
{
  /// <summary>
  /// The information read from a type B contactless card.
  /// </summary>
  public class NfcTypeBCardInfo : NfcCardInfo
  {
    /// <summary> Creates the type B card information. </summary>
    public NfcTypeBCardInfo(NfcCardType cardType, byte atqbAtsLength, byte[] uid, byte[] pupi)
      : base(cardType)
    {
      AtqbAtsLength = atqbAtsLength;
      Uid = uid;
      Pupi = pupi;
    }

    /// <summary> The ATQB or ATS length reported by the terminal. </summary>
    public byte AtqbAtsLength { get; private set; }

    /// <summary> The UID of the card. </summary>
    public byte[] Uid { get; private set; }

    /// <summary> The pseudo unique PICC identifier. </summary>
    public byte[] Pupi { get; private set; }
  }
}
