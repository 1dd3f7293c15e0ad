// Stands in for Microsoft's ChineseConverter (Visual Studio International Pack, not served here).
// It converts through Windows' own LCMapStringEx (LCMAP_TRADITIONAL_CHINESE / LCMAP_SIMPLIFIED_CHINESE), so it
// works where the program runs, on Windows.
using System;
using System.Runtime.InteropServices;

namespace Microsoft.International.Converters.TraditionalChineseToSimplifiedConverter
{
    public enum ChineseConversionDirection
    {
        SimplifiedToTraditional,
        TraditionalToSimplified
    }

    public static class ChineseConverter
    {
        private const uint LCMAP_SIMPLIFIED_CHINESE = 0x02000000;

        private const uint LCMAP_TRADITIONAL_CHINESE = 0x04000000;

        [DllImport("kernel32.dll", CharSet = CharSet.Unicode)]
        private static extern int LCMapStringEx(string locale, uint flags, string source, int sourceLength, char[] destination, int destinationLength, IntPtr version, IntPtr reserved, IntPtr sortHandle);

        public static string Convert(string text, ChineseConversionDirection direction)
        {
            if (string.IsNullOrEmpty(text))
            {
                return text;
            }
            uint flags = direction == ChineseConversionDirection.SimplifiedToTraditional ? LCMAP_TRADITIONAL_CHINESE : LCMAP_SIMPLIFIED_CHINESE;
            var converted = new char[LCMapStringEx("zh-CN", flags, text, text.Length, null, 0, IntPtr.Zero, IntPtr.Zero, IntPtr.Zero)];
            int length = LCMapStringEx("zh-CN", flags, text, text.Length, converted, converted.Length, IntPtr.Zero, IntPtr.Zero, IntPtr.Zero);
            return new string(converted, 0, length);
        }
    }
}
