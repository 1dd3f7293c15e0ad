/*
 * Reads and writes fixed-width fields in byte records. Text fields are ASCII that ends at the
 * first zero byte or at the field's end, and 16-bit values can be in either byte order at a given
 * offset.
 */
using System.Text;

namespace ACME.Base
{
    /// <summary>
    /// Fixed-width fields of the manufacturer records: ASCII text padded with zeros and 16-bit values.
    /// </summary>
    public static class ByteArrayUtil
    {
        public static string GetString(byte[] buffer, int offset, int len)
        {
            int end = offset;
            // The read stops at the first zero or after len bytes, so a full-width field has no
            // terminator. An 8-byte field holding "AB" followed by zeros reads as "AB".
            while (end < offset + len && buffer[end] != 0)
            {
                end++;
            }
            return Encoding.ASCII.GetString(buffer, offset, end - offset);
        }

        public static void SetString(byte[] buffer, int offset, int len, string value)
        {
            // Text longer than len is cut to len bytes, shorter text is padded with zeros, and
            // null writes an all-zero field.
            byte[] text = Encoding.ASCII.GetBytes(value ?? "");
            for (int i = 0; i < len; i++)
            {
                buffer[offset + i] = i < text.Length ? text[i] : (byte)0;
            }
        }

        public static ushort GetUShort(byte[] buffer, int offset, bool bigEndian)
        {
            // Big-endian puts the high byte first, so the bytes 0x01, 0x2C read as 0x012C = 300,
            // while little-endian reads them as 0x2C01.
            return bigEndian
                ? (ushort)(buffer[offset] << 8 | buffer[offset + 1])
                : (ushort)(buffer[offset + 1] << 8 | buffer[offset]);
        }

        public static void SetUShort(byte[] buffer, int offset, ushort value, bool bigEndian)
        {
            buffer[offset + (bigEndian ? 0 : 1)] = (byte)(value >> 8);
            buffer[offset + (bigEndian ? 1 : 0)] = (byte)value;
        }
    }
}
