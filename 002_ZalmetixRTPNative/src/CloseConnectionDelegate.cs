using System;
namespace Zalmetix.RTP.Native
{

  /// <summary>
  /// Delegate to notify the owner to close a specific connection.
  /// </summary>
  public delegate void CloseConnectionDelegate(IConnectionToken token);
}
