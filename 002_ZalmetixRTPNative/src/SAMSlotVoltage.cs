namespace Zalmetix.RTP.Native
{
  /// <summary>
  /// The SAM voltage enumeration.
  /// </summary>
  public enum SamSlotVoltage { 
    /// <summary> The slot voltage for isolated type. </summary>
    Iso,
    
    /// <summary> The slot voltage representing fixed 1.8. </summary>
    Fixed_1v8,
    
    /// <summary> The slot voltage representing fixed 3. </summary>
    Fixed_3v,
    
    /// <summary> The slot voltage representing fixed 5. </summary>
    Fixed_5v
  }
}
