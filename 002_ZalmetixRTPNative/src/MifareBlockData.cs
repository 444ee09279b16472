namespace Zalmetix.RTP.Native
{
  /// <summary>
  /// One Mifare block: its number and its 16 data bytes.
  /// </summary>
  public class MifareBlockData
  {
    /// <summary> Creates a block. </summary>
    public MifareBlockData(byte blockNumber, byte[] blockData)
    {
      BlockNumber = blockNumber;
      BlockData = blockData;
    }

    /// <summary> The block number. </summary>
    public byte BlockNumber { get; private set; }

    /// <summary> The block data. </summary>
    public byte[] BlockData { get; private set; }
  }
}
