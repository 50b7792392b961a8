/*
 * Computes PNG's CRC-32. A 256-entry table for the reflected polynomial 0xEDB88320 is built on
 * first access and cached in a static field. Calculate runs the table loop over a slice, and Make
 * writes the result into a chunk.
 */
using System;

namespace APNG
{
    public static class CRC
    {
        private static uint[] table;
        private static uint[] GetTable
        {
            get
            {
                if (table != null)
                    return table;
                table = new uint[256];
                for (uint i = 0; i < 256; i++)
                {
                    uint n = i;
                    for (uint j = 0; j < 8; j++)
                    {
                        n = (n & 1) > 0 ? 0xedb88320 ^ (n >> 1) : (n >> 1);
                    }
                    table[i] = n;
                }
                return table;
            }
        }
        public static uint Calculate(byte[] arr, int start, int length)
        {
            uint crc = 0xffffffff;
            for (var i = 0; i < length; i++)
            {
                crc = GetTable[(crc ^ arr[start + i]) & 0xff] ^ (crc >> 8);
            }
            return crc ^ 0xffffffff;
        }

        public static void Make(ref byte[] arr)
        {
            // Covers bytes 4 up to Length-4, which are the type and data, then fills the final
            // four bytes. For a 12-byte IEND that covers only its 4 type bytes.
            ByteConverter.GetBytes(Calculate(arr, 4, arr.Length - 8)).CopyTo(arr, arr.Length - 4);
        }
    }
}
