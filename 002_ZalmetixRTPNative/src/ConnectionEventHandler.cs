namespace Zalmetix.RTP.Native
{
  /// <summary>
  /// Event handler for a terminal connection event.
  ///	This event can be fired when a terminal has connected or disconnected to the RTP System
  ///	or if a terminal has finished sending and initialising all of it's data set or if a terminal 
  ///	has successfully uploaded a firmware image.
  /// </summary>
  public delegate void ConnectionEventHandler(RtpTerminalPool sender, ITerminal terminal, ConnectEventType type);
}
