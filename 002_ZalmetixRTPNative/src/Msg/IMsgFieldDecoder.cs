/*
 * Converts one message field between stream bytes, a boxed value and text.
 */
using System.IO;
namespace Zalmetix.RTP.Native.Msg
{
public interface IMsgFieldDecoder
{
  object decode(BinaryReader buffer);
  
  void encode(BinaryWriter buf, object fieldValue);
  
  string asString(object fieldValue);
}
}
