namespace Zalmetix.RTP.Native
{
  /// <summary>
  /// The terminal display enumeration.
  /// </summary>
  public enum Display { 
    /// <summary> The customer display information. </summary>
    Customer,
    
    /// <summary> The retailer display information. </summary>
    Retailer
  }
}
