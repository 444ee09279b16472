namespace Zalmetix.RTP.Native
{
  /// <summary>
  /// The fingerprint template parsed from a finger capture event.
  /// </summary>
  public class FingerPTBIR
  {
    /// <summary> Creates the template. </summary>
    public FingerPTBIR(int bdb, byte bfmt, byte pt, short w, short h, sbyte pitch, byte op, int extlen, byte[] ext)
    {
      Bdb = bdb;
      Bfmt = bfmt;
      Pt = pt;
      W = w;
      H = h;
      Pitch = pitch;
      Op = op;
      Extlen = extlen;
      Ext = ext;
    }

    /// <summary> The biometric data block length. </summary>
    public int Bdb { get; private set; }

    /// <summary> The biometric data format. </summary>
    public byte Bfmt { get; private set; }

    /// <summary> The template type. </summary>
    public byte Pt { get; private set; }

    /// <summary> The width. </summary>
    public short W { get; private set; }

    /// <summary> The height. </summary>
    public short H { get; private set; }

    /// <summary> The pitch. </summary>
    public sbyte Pitch { get; private set; }

    /// <summary> The option byte. </summary>
    public byte Op { get; private set; }

    /// <summary> The extension length. </summary>
    public int Extlen { get; private set; }

    /// <summary> The extension bytes, or null when there are none. </summary>
    public byte[] Ext { get; private set; }
  }
}
