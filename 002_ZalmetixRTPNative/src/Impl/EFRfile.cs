namespace Zalmetix.RTP.Native.Impl
{
    using System.IO;
    using System.Text;

    /// <summary>
    /// A firmware image. It starts with a 4-byte header: the ASCII letters "EFR" and a format
    /// version byte.
    /// </summary>
    public class EFRfile
    {
        private readonly Stream stream;

        public EFRfile(Stream stream)
        {
            this.stream = stream;
        }

        /// <summary>
        /// Reads the header from the stream and returns it.
        /// </summary>
        /// <exception cref="OperationProtocolException">When the stream is shorter than the header
        /// or does not start with "EFR".</exception>
        public byte[] getHeader()
        {
            byte[] header = new byte[4];
            int read = stream.Read(header, 0, header.Length);
            if (read < header.Length || Encoding.ASCII.GetString(header, 0, 3) != "EFR")
                throw new OperationProtocolException("Not an EFR firmware file");
            return header;
        }
    }
}
