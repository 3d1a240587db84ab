namespace TruCheckUSB.TruCheckAPI.TruCheckAPI_Core
{
    /// <summary>
    /// CRC-32 as zip and Ethernet use it (reflected polynomial 0xEDB88320, start and final xor
    /// 0xFFFFFFFF); the check value of "123456789" is 0xCBF43926.
    /// </summary>
    internal class CRC32
    {
        private readonly uint[] table = new uint[256];

        public CRC32()
        {
            for (uint n = 0; n < 256; n++)
            {
                uint c = n;
                for (int k = 0; k < 8; k++)
                {
                    c = (0 != (c & 1)) ? (0xEDB88320 ^ (c >> 1)) : (c >> 1);
                }
                table[n] = c;
            }
        }

        /// <summary>The CRC of count bytes from offset, as an Int32.</summary>
        public int ComputeInt32Hash(byte[] bytes, int offset, int count)
        {
            uint crc = 0xFFFFFFFF;
            for (int i = offset; i < offset + count; i++)
            {
                crc = table[(crc ^ bytes[i]) & 0xFF] ^ (crc >> 8);
            }
            return unchecked((int)~crc);
        }
    }
}
