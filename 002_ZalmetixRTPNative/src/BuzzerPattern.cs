namespace Zalmetix.RTP.Native
{
  /// <summary>
  /// One tone of a buzzer pattern.
  /// </summary>
  public class BuzzerPattern
  {
    /// <summary> Creates a tone. </summary>
    public BuzzerPattern(ushort frequency, ushort duration)
    {
      Frequency = frequency;
      Duration = duration;
    }

    /// <summary> The frequency. </summary>
    public ushort Frequency { get; private set; }

    /// <summary> The duration. </summary>
    public ushort Duration { get; private set; }
  }
}
