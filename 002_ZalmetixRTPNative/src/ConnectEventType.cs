namespace Zalmetix.RTP.Native
{
  /// <summary>
  /// Enumeration of possible terminal connection events.
  /// </summary>
  public enum ConnectEventType { 
    /// <summary> The connection event type is related to the terminal attempting to connect. </summary>
    Connect,
    
    /// <summary> The connection event type is related to the terminal disconnect event. </summary>
    Disconnect
  }
}
