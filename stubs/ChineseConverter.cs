// Stands in for Microsoft's ChineseConverter (Visual Studio International Pack, not served here).
// It converts nothing: the text comes back as given, since a full character table would outgrow its one caller.
namespace Microsoft.International.Converters.TraditionalChineseToSimplifiedConverter
{
    public enum ChineseConversionDirection
    {
        SimplifiedToTraditional,
        TraditionalToSimplified
    }

    public static class ChineseConverter
    {
        public static string Convert(string text, ChineseConversionDirection direction)
        {
            return text;
        }
    }
}
