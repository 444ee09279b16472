/*
 * Pairs a field name with the decoder that reads, writes and formats its value; both are fixed at
 * construction.
 */
namespace Zalmetix.RTP.Native.Msg
{
public class MsgField
{
  private readonly string name;
  
  private readonly IMsgFieldDecoder decoder;
  
  public MsgField(string name, IMsgFieldDecoder decoder)
  {
    
    this.name = name;
    
    this.decoder = decoder;
  }
  
  public string Name
  {
    get {
      return name;
    }
    
  }
  
  public IMsgFieldDecoder Decoder
  {
    get {
      return decoder;
    }
    
  }
}
}
