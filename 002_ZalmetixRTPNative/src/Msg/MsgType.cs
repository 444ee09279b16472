namespace Zalmetix.RTP.Native.Msg
{
/// <summary>
/// The kind of message a definition describes: a plain message, a command, an event or a table.
/// </summary>
public enum MsgType
{
  MESSAGE,
  
  COMMAND,
  
  EVENT,
  
  TABLE
}
}
