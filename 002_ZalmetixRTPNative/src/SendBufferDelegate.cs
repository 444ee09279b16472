namespace Zalmetix.RTP.Native
{
  /// <summary>
  /// Event type which notifies subscribers when a user wishes to send a buffer
  ///	of data over an active connection.
  /// </summary>
  public delegate void SendBufferDelegate(IConnectionToken token, byte[] buffer, int offset, long len);
}
