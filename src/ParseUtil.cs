/*
 * Gives fallback whenever int.TryParse fails, as for null, empty or "80x".
 */
namespace DefaultNamespace
{
    public static class ParseUtil
    {
        public static int ParseStringToInt(string text, int fallback)
        {
            return int.TryParse(text, out var value) ? value : fallback;
        }
    }
}
