using System;
namespace Zalmetix.RTP.Native
{
  /// <summary>
  /// Represents an interface for the connection token class to implement.
  /// </summary>
  public interface IConnectionToken
  {
    /// <summary> The session id. </summary> 
    int SessionId {
      // Identifies the connection this token belongs to.
      get;
    }

    /// <summary> Object pending frame value. </summary>
    object PendingFrame { 
      // Holds a partly received frame between calls, so the value is kept per connection.
      get;
      set;
    }
  }
}
