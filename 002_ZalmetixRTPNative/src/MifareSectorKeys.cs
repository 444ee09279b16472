namespace Zalmetix.RTP.Native
{
  /// <summary>
  /// The key of one Mifare sector.
  /// </summary>
  public class MifareSectorKeys
  {
    /// <summary> Creates a sector key; the first 6 key bytes are sent. </summary>
    public MifareSectorKeys(byte sectorId, byte[] sectorKey)
    {
      SectorId = sectorId;
      SectorKey = sectorKey;
    }

    /// <summary> The sector id. </summary>
    public byte SectorId { get; private set; }

    /// <summary> The sector key. </summary>
    public byte[] SectorKey { get; private set; }
  }
}
