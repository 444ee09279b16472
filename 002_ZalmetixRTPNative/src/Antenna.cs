namespace Zalmetix.RTP.Native
{
  /// <summary>
  /// The antenna enumeration.
  /// </summary>
  public enum Antenna { 
    /// <summary> Customer antena option. </summary>
    Customer,
    
    /// <summary> Retailer antena option. </summary>
    Retailer
  }
}
