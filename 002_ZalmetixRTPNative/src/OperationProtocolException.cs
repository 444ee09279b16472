using System;
namespace Zalmetix.RTP.Native
{
  /// <summary>
  /// A frame or reply that does not follow the protocol.
  /// </summary>
  public class OperationProtocolException : Exception
  {
    /// <summary> Creates the exception. </summary>
    public OperationProtocolException(string message) : base(message)
    {
    }

    /// <summary> Creates the exception with its cause. </summary>
    public OperationProtocolException(string message, Exception innerException) : base(message, innerException)
    {
    }
  }
}
