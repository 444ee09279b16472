using System;
namespace Zalmetix.RTP.Native
{
  /// <summary>
  /// A reply whose result code reports a failure.
  /// </summary>
  public class OperationTerminalException : Exception
  {
    /// <summary> Creates the exception with the result code of the reply. </summary>
    public OperationTerminalException(string message, byte resultCode) : base(message)
    {
      ResultCode = resultCode;
    }

    /// <summary> The result code of the reply. </summary>
    public byte ResultCode { get; private set; }
  }
}
