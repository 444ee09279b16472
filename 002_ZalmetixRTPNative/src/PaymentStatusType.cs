namespace Zalmetix.RTP.Native
{
  /// <summary>
  /// Enumeration of possible payment statuses.
  ///	<para />
  ///	Values:
  ///	ScanCard        - Scanner scanned card.
  ///	CardFound       - Card was found.
  ///	Transaction     - Transaction is being processed.
  ///	PaymentSuccess  - Payment was processed successfully.
  ///	BalanceSuccess  - Balance check was successfull.
  ///	Buffered        - Payment was buffered successfully..
  ///	InvalidState    - Invalid payment state.
  ///	MissingSam      - SAM is missing.
  ///	NoCard          - No card is present.
  ///	Cancelled       - Payment has been cancelled.
  ///	PaymentFailed   - Payment has failed.
  ///	BalanceFailed   - Balance failed to process.
  ///	InvalidCard     - Card is invalid.
  /// </summary>
  public enum PaymentStatusType { 
    /// <summary> A card scan has taken place. </summary>
    ScanCard,
    
    /// <summary> A card was found. </summary>
    CardFound,
    
    /// <summary> A transaction is taking place. </summary>
    Transaction,
    
    /// <summary> The payment was successful. </summary>
    PaymentSuccess,
    
    /// <summary> The balance payment was successful. </summary>
    BalanceSuccess,
    
    /// <summary> The payment was buffered successfully. </summary>
    Buffered,
    
    /// <summary> The transaction was in an invalid state. </summary>
    InvalidState,
    
    /// <summary> The SAM is missing.</summary>
    MissingSam,
    
    /// <summary> No card present. </summary>
    NoCard,
    
    /// <summary> The transaction was cancelled. </summary>
    Cancelled,
    
    /// <summary> The payment failed. </summary>
    PaymentFailed,
    
    /// <summary> The balance payment failed. </summary>
    BalanceFailed,
    
    /// <summary> The card was invalid. </summary>
    InvalidCard
  }
}
