namespace Zalmetix.RTP.Native.Impl
{
  /// <summary>
  /// Callback invoked when an RTP request has completed.
  /// </summary>
  internal delegate void RtpCompletionListener(ITerminal terminal, RtpFrame result);
}
