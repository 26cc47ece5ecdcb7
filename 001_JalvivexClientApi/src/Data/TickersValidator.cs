/*
 * Rejects a ticker that contains any character the platform forbids in file paths, using a regex
 * built once from Path.GetInvalidPathChars.
 */
using System.Text.RegularExpressions;
using System.IO;

namespace Jalvivex.ClientApi.Data
{
    public class TickersValidator
    {
        private static readonly Regex InvalidChars = new Regex("[" + Regex.Escape(new string(Path.GetInvalidPathChars())) + "]");

        public static bool IsValid(string ticker)
        {
            return !InvalidChars.IsMatch(ticker);
        }
    }
}
