using System;
namespace Zalmetix.RTP.Native
{
  /// <summary>
  /// No reply came within the wait.
  /// </summary>
  public class OperationTimeoutException : Exception
  {
    /// <summary> Creates the exception. </summary>
    public OperationTimeoutException(string message) : base(message)
    {
    }
  }
}
