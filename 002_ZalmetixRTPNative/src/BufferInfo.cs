namespace Zalmetix.RTP.Native
{
  /// <summary>
  /// The amounts and numbers of buffered, failed and succeeded payments.
  /// </summary>
  public class BufferInfo
  {
    /// <summary> The amount buffered. </summary>
    public uint AmountBuffered { get; set; }

    /// <summary> The amount failed. </summary>
    public uint AmountFailed { get; set; }

    /// <summary> The amount succeeded. </summary>
    public uint AmountSucceeded { get; set; }

    /// <summary> The number buffered. </summary>
    public uint NumberBuffered { get; set; }

    /// <summary> The number failed. </summary>
    public uint NumberFailed { get; set; }

    /// <summary> The number succeeded. </summary>
    public uint NumberSucceeded { get; set; }
  }
}
