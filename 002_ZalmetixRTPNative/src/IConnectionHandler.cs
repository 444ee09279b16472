namespace Zalmetix.RTP.Native
{
  /// <summary>
  /// Represents an interface for a connection handler class to implement.
  /// </summary>
  public interface IConnectionHandler
  {

    /// <summary>
    /// Event to indicate a user wishes to send a buffer over the connection.
    /// </summary>
    /// @see SendBufferDelegate
    event SendBufferDelegate OnSendBuffer;

    /// <summary> Event to indicate a user wishes to close the connection associated with the token. </summary>
    event CloseConnectionDelegate OnCloseConnection;

    /// <summary>
    /// Indicates a connection has just been opened and the consumer must link their
    ///	user specific structure with the token structure. A reference to the token should be
    ///	held in order to identify their socket.
    /// </summary>
    /// <param name="token"> The connection token. </param>
    void ConnectionOpened(IConnectionToken token);
    
    /// <summary>
    /// Indicates a connection has just been closed and is passed the token that previously
    ///	was passed to the consumer, when the connection was opened. The user must release
    ///	all references along with the token in this method.
    /// </summary>
    /// <param name="token"> The connection token. </param>
    void ConnectionClosed(IConnectionToken token);

    /// <summary>
    /// Indicates that data has been received on the specified connection. This is a raw stream of bytes.
    /// </summary>
    /// <param name="token"> The connection token. </param>
    /// <param name="buffer"> The connection buffer. </param>
    /// <param name="offset"> The buffer offset. </param>
    /// <param name="len"> The buffer length</param>
    void ReceiveBuffer(IConnectionToken token, byte[] buffer, int offset, int len);
  }
}
