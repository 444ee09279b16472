namespace Zalmetix.RTP.Native.Msg
{
/// <summary>
/// The kind of message a definition describes: a plain message, a command or an event.
/// </summary>
public enum MsgType
{
  MESSAGE,
  
  COMMAND,
  
  EVENT
}
}
