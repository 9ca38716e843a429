namespace BLECustomerFWUNew
{
    /// <summary>
    /// The standard CRC-32 (polynomial 0xEDB88320, as zlib computes it), accumulated over all the
    /// data added since the last ResetCRC. The DFU service answers a checksum request with the
    /// same value over the bytes it received.
    /// </summary>
    public class Crc32
    {
        static readonly uint[] table = MakeTable();

        uint crc = 0xFFFFFFFF;

        static uint[] MakeTable()
        {
            uint[] t = new uint[256];
            for (uint i = 0; i < 256; i++)
            {
                uint c = i;
                for (int k = 0; k < 8; k++)
                    c = (c & 1) != 0 ? 0xEDB88320 ^ (c >> 1) : c >> 1;
                t[i] = c;
            }
            return t;
        }

        public void ResetCRC()
        {
            crc = 0xFFFFFFFF;
        }

        public void AddData(byte[] data)
        {
            foreach (byte b in data)
                crc = table[(crc ^ b) & 0xFF] ^ (crc >> 8);
        }

        /// <summary>
        /// The CRC-32 of everything added since the last reset.
        /// </summary>
        public uint CRC
        {
            get { return crc ^ 0xFFFFFFFF; }
        }
    }
}
