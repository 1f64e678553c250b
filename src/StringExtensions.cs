namespace MrGrpcStreamView
{
    public static class StringExtensions
    {
        /// <summary>
        /// A plain split that keeps empty parts: "_1004" gives "" and "1004".
        /// </summary>
        public static string[] SplitString(this string text, char separator)
        {
            return text.Split(separator);
        }
    }
}
