namespace Zalmetix.RTP.Native
{
  /// <summary>
  /// Enumeration of possible events that can be received from a NFC enabled terminal.
  ///	<para />
  ///	Values:
  ///	 Activated   - The field has been activated.
  ///	 Timeout     - A timeout has occured.
  /// </summary>
  public enum FieldEventType { 
    /// <summary> The field has been activated. </summary>
    Activated,
    
    /// <summary> A timeout has occured. </summary>
    Timeout
  }
}
