/*
 * Holds one message layout: its identifiers, kind and ordered fields, plus a name index built once
 * in the constructor so getField can find a field without scanning the array.
 */
using System;
namespace Zalmetix.RTP.Native.Msg
{
public class MsgDefinition
{
  private readonly string name;
  
  private readonly ushort aid;
  
  private readonly byte commandId;
  
  private readonly byte keyId;
  
  private readonly MsgType type;
  
  private readonly MsgField[] fields;
  
  private System.Collections.Generic.Dictionary<string,MsgField> fieldIndex = new System.Collections.Generic.Dictionary<string,MsgField>();
  
  public MsgDefinition(string name, ushort aid, byte commandId, byte keyId, MsgType type, MsgField[] fields)
  {
    
    this.name = name;
    
    this.aid = aid;
    
    this.commandId = commandId;
    
    this.keyId = keyId;
    
    this.type = type;
    
    this.fields = fields;
    
    // Dictionary.Add throws ArgumentException if two fields share a name, so names must be unique
    // within one definition.
    foreach (MsgField fld in fields)
      fieldIndex.Add(fld.Name, fld);
  }
  
  public string Name
  {
    get {
      return name;
    }
    
  }
  
  public ushort AID
  {
    get {
      return aid;
    }
    
  }
  
  public byte CommandID
  {
    get {
      return commandId;
    }
    
  }
  
  public byte KeyID
  {
    get {
      return keyId;
    }
    
  }
  
  public MsgType Type
  {
    get {
      return type;
    }
    
  }
  
  public MsgField[] Fields
  {
    get {
      return fields;
    }
    
  }
  
  /// <summary>
  /// Throws KeyNotFoundException when no field has this name.
  /// </summary>
  public MsgField getField(string fieldName)
  {
    return fieldIndex[fieldName];
  }
}
}
