namespace Zalmetix.RTP.Native
{
  /// <summary>
  /// The EMV Integrated Chip Reader (ICR) Online event status result.
  /// </summary>
  public enum EmvIcrOnlineResult { 
    /// <summary> The transaction was approved. </summary>
    Approved,
    
    /// <summary> The transaction was declined. </summary>
    Declined
  }
}
