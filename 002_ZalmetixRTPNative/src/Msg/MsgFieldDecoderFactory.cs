/*
 * Supplies decoders for byte, byte array, 32-bit unsigned and signed integer, and string fields,
 * and each getter returns a new instance. Decoders read from or write to the BinaryReader or
 * BinaryWriter at its current position, and encode unboxes the object, so passing a value of
 * another boxed type throws InvalidCastException.
 */
using System;
using System.IO;
using System.Text;
namespace Zalmetix.RTP.Native.Msg
{
internal class MsgFieldDecoderFactory
{
  private class ByteFieldDecoder : IMsgFieldDecoder
  {
    public object decode(BinaryReader buffer)
    {
      
      return buffer.ReadByte();
    }
    
    public void encode(BinaryWriter buf, object fieldValue)
    {
      
      buf.Write((byte) fieldValue);
    }
    
    public string asString(object fieldValue)
    {
      
      return ((byte) fieldValue).ToString();
    }
  }
  
   
  internal static IMsgFieldDecoder getByteDecoder()
  {
    return new MsgFieldDecoderFactory.ByteFieldDecoder();
  }
  
  private class BytesFieldDecoder : IMsgFieldDecoder
  {
    public object decode(BinaryReader buffer)
    {
      
      // Takes every byte left in the stream, so this decoder only fits a field that ends the
      // message.
      byte[] bytes = new byte[buffer.BaseStream.Length - buffer.BaseStream.Position];
      
      buffer.Read(bytes, 0, bytes.Length);
      
      return bytes;
    }
    
    public void encode(BinaryWriter buf, object fieldValue)
    {
      
      buf.Write((byte[]) fieldValue);
    }
    
    public string asString(object fieldValue)
    {
      
      // Formats as hyphenated hex pairs, so the bytes 1 and 171 become "01-AB".
      return BitConverter.ToString((byte[]) fieldValue);
    }
  }
  
  
  internal static IMsgFieldDecoder getBytesDecoder()
  {
    return new MsgFieldDecoderFactory.BytesFieldDecoder();
  }
  
  private class UintFieldDecoder : IMsgFieldDecoder
  {
    /// <summary>
    /// BinaryReader reads four bytes little-endian, so 01 00 00 00 decodes to 1.
    /// </summary>
    public object decode(BinaryReader buffer)
    {
      
      return buffer.ReadUInt32();
    }
    
    public void encode(BinaryWriter buf, object fieldValue)
    {
      
      buf.Write((uint) fieldValue);
    }
    
    public string asString(object fieldValue)
    {
      
      return ((uint) fieldValue).ToString();
    }
  }
  
  
  internal static IMsgFieldDecoder getUintDecoder()
  {
    return new MsgFieldDecoderFactory.UintFieldDecoder();
  }
  
  private class IntFieldDecoder : IMsgFieldDecoder
  {
    public object decode(BinaryReader buffer)
    {
      
      return buffer.ReadInt32();
    }
    
    public void encode(BinaryWriter buf, object fieldValue)
    {
      
      buf.Write((int) fieldValue);
    }
    
    public string asString(object fieldValue)
    {
      
      return ((int) fieldValue).ToString();
    }
  }
  
  
  internal static IMsgFieldDecoder getIntDecoder()
  {
    return new MsgFieldDecoderFactory.IntFieldDecoder();
  }
  
  private class StringFieldDecoder : IMsgFieldDecoder
  {
    public object decode(BinaryReader buffer)
    {
      
      // use the lazy approach
      byte[] stringBytes = new byte[buffer.BaseStream.Length - buffer.BaseStream.Position];
      
      // n counts the bytes kept and bounds the UTF-8 decode; with nothing before the zero byte it
      // stays 0 and an empty string results.
      int n = 0;
      
      try
      {
        // Reads until a zero byte or the end of the stream; the zero is consumed but not kept, so
        // bytes 41 42 00 43 yield "AB" and leave the reader on 43.
        for (byte b; ((b = buffer.ReadByte())) != '\x0'; )
        {
          stringBytes[n++] = b;
        }
        
      }
      catch (EndOfStreamException)
      {
      }
      
      return System.Text.Encoding.UTF8.GetString(stringBytes, 0, n);
    }
    
    public void encode(BinaryWriter buf, object fieldValue)
    {
      
      // Writes the UTF-8 bytes alone, with no zero byte after them.
      byte[] bytes = System.Text.Encoding.UTF8.GetBytes((string) fieldValue);
      
      buf.Write(bytes);
    }
    
    public string asString(object fieldValue)
    {
      
      return (string) fieldValue;
    }
  }
  
  
  internal static IMsgFieldDecoder getStringDecoder()
  {
    return new MsgFieldDecoderFactory.StringFieldDecoder();
  }
}
}
