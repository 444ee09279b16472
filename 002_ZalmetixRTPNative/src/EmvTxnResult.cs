namespace Zalmetix.RTP.Native
{
  /// <summary>
  /// The EMV transaction result.
  /// </summary>
  public enum EmvTxnResult { 
    /// <summary> The transaction was approved. </summary>
    Approved,
    
    /// <summary> The transaction was cancelled. </summary>
    Canceled,
    
    /// <summary> The card was invalid. </summary>
    InvalidCard,
    
    /// <summary> The transaction was declined. </summary>
    Declined,
    
    /// <summary> No card was found. </summary>
    NoCard,
    
    /// <summary> An error occured. </summary>
    Error
  }
}
