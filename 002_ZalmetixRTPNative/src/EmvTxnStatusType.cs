namespace Zalmetix.RTP.Native
{
  /// <summary>
  /// The EMV transaction event status type.
  /// </summary>
  public enum EmvTxnStatusType { 
    /// <summary> The event status was that transaction was approved. </summary>
    Approved,
    
    /// <summary> The event status was that transaction was cancelled. </summary>
    Canceled,
    
    /// <summary> The event status was that the card was invalid. </summary>
    InvalidCard,
    
    /// <summary> The event status was the transaction was declined. </summary>
    Declined,
    
    /// <summary> The event status was that no card was detected. </summary>
    NoCard,
    
    /// <summary> The event status was that an error occurred. </summary>
    Error,
    
    /// <summary> The event status was a partial approved block. </summary>
    Partial,
    
    /// <summary> The event status was that a card was detected. Used in Manual EMV (MCM) mode only. </summary>
    CardRead
  }
}
