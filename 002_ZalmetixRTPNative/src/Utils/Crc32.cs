namespace Zalmetix.RTP.Native.Utils
{
    /// <summary>
    /// CRC-32 (IEEE 802.3, reflected polynomial 0xEDB88320). Compute leaves out the final
    /// inversion: callers apply <c>~</c> to its result.
    /// </summary>
    public static class Crc32
    {
        private static readonly uint[] table = createTable();

        private static uint[] createTable()
        {
            uint[] result = new uint[256];
            for (uint i = 0; i < 256; i++)
            {
                uint c = i;
                for (int k = 0; k < 8; k++)
                    c = (c & 1) != 0 ? 0xEDB88320 ^ (c >> 1) : c >> 1;
                result[i] = c;
            }
            return result;
        }

        public static uint Compute(byte[] buffer, int offset, int length)
        {
            uint crc = 0xFFFFFFFF;
            for (int i = offset; i < offset + length; i++)
                crc = table[(crc ^ buffer[i]) & 0xff] ^ (crc >> 8);
            return crc;
        }
    }
}
