namespace Jalvivex.Common.Utils.Extensions
{
    public static class SurroundExtensions
    {
        /// <summary>
        /// The value's text between left and right, like SafeSurroundAndJoin does for each item;
        /// null gives an empty string.
        /// </summary>
        public static string SafeSurround<T>(this T value, string left = "[", string right = "]")
        {
            return value == null ? string.Empty : left + value + right;
        }
    }
}
