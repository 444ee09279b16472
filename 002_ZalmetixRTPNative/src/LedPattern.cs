namespace Zalmetix.RTP.Native
{
  /// <summary>
  /// One step of a led pattern.
  /// </summary>
  public class LedPattern
  {
    /// <summary> Creates a step. </summary>
    public LedPattern(byte pattern, ushort duration)
    {
      Pattern = pattern;
      Duration = duration;
    }

    /// <summary> The leds to light. </summary>
    public byte Pattern { get; private set; }

    /// <summary> The duration. </summary>
    public ushort Duration { get; private set; }
  }
}
