/*
 * Looks up message definitions by numeric identifiers and kind, or by name.
 */
namespace Zalmetix.RTP.Native.Msg
{
public interface IMsgFormatLoader
{
  MsgDefinition GetMsgDefinitionForMsgId(ushort aid, byte commandId, MsgType type);

  MsgDefinition GetMsgDefinitionForMsgName(string msgName);
}
}
