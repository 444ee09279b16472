namespace Zalmetix.RTP.Native
{
  /// <summary>
  /// The information read from a type A (or Mifare) contactless card.
  /// </summary>
  public class NfcTypeACardInfo : NfcCardInfo
  {
    /// <summary> Creates the type A card information. </summary>
    public NfcTypeACardInfo(NfcCardType cardType, byte sak, byte[] choosenUid, byte[] uid, byte[] ats, bool mifareClassic = false)
      : base(cardType)
    {
      Sak = sak;
      ChoosenUid = choosenUid;
      Uid = uid;
      Ats = ats;
      MifareClassic = mifareClassic;
    }

    /// <summary> The select acknowledge byte. </summary>
    public byte Sak { get; private set; }

    /// <summary> The two bytes that precede the UID. </summary>
    public byte[] ChoosenUid { get; private set; }

    /// <summary> The UID of the card. </summary>
    public byte[] Uid { get; private set; }

    /// <summary> The answer to select bytes. </summary>
    public byte[] Ats { get; private set; }

    /// <summary> Whether the card is a Mifare classic card. </summary>
    public bool MifareClassic { get; private set; }
  }
}
