namespace Zalmetix.RTP.Native
{
  /// <summary>
  /// The Near Field Communication (NFC) card type enumeration.
  /// </summary>
  public enum NfcCardType { 
    /// <summary> The NFC card is of type Iso14443A. </summary>
    Iso14443A,
    
    /// <summary> The NFC card is of type Iso14443B. </summary>
    Iso14443B,
    
    /// <summary> The NFC card is of type Felica </summary>
    Felica,
    
    /// <summary> The NFC card is of type Iso15693. </summary>
    Iso15693,
    
    /// <summary> The NFC card is of type I18000P3M3. </summary>
    I18000P3M3,
    
    /// <summary> The NFC card is of type I18092MPI. </summary>
    I18092MPI,
    
    /// <summary> The NFC card is of type I18092MPT. </summary>
    I18092MPT,
    
    /// <summary> The NFC card is of type Mifare. </summary>
    Mifare,
    
    /// <summary> The card type is none or not recognised. </summary>
    None
  }
}
