using System.IO;
using System.Text;
namespace Zalmetix.RTP.Native
{
  /// <summary>
  /// A menu shown on the terminal display: its id and the texts of its entries.
  /// </summary>
  public class MenuLayout
  {
    private readonly byte id;
    private readonly string[] entries;

    /// <summary> Creates a menu with an id and its entry texts. </summary>
    public MenuLayout(byte id, params string[] entries)
    {
      this.id = id;
      this.entries = entries;
    }

    /// <summary>
    /// The menu definition as sent to the terminal: the id, the entry count, then each entry as
    /// UTF-8 ended by a zero byte.
    /// </summary>
    public byte[] AsArray()
    {
      MemoryStream body = new MemoryStream();
      BinaryWriter writer = new BinaryWriter(body);
      writer.Write(id);
      writer.Write((byte)entries.Length);
      foreach(string entry in entries)
      {
        writer.Write(Encoding.UTF8.GetBytes(entry));
        writer.Write((byte)0);
      }
      return body.ToArray();
    }
  }
}
