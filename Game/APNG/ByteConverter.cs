/*
 * Shifts each byte of a value out, or shifts bytes back in, so values round-trip between integers
 * and PNG's big-endian fields.
 */
namespace APNG
{
    /// <summary>
    /// Big-endian conversions, as PNG stores every number most significant byte first.
    /// </summary>
    public static class ByteConverter
    {
        public static byte[] GetBytes(uint value)
        {
            // Casting to byte keeps only the low 8 bits of each shift, so 13 becomes 0, 0, 0, 13.
            return new byte[] { (byte)(value >> 24), (byte)(value >> 16), (byte)(value >> 8), (byte)value };
        }

        public static byte[] GetBytes(ushort value)
        {
            return new byte[] { (byte)(value >> 8), (byte)value };
        }

        public static byte[] GetBytes(byte value)
        {
            return new byte[] { value };
        }

        public static uint ToUInt32(byte[] value, int startIndex)
        {
            // Reads four bytes from startIndex, so the array must hold at least four bytes from
            // there.
            return (uint)(value[startIndex] << 24 | value[startIndex + 1] << 16 | value[startIndex + 2] << 8 | value[startIndex + 3]);
        }

        public static ushort ToUInt16(byte[] value, int startIndex)
        {
            return (ushort)(value[startIndex] << 8 | value[startIndex + 1]);
        }
    }
}
