using Newtonsoft.Json;

namespace Jalvivex.Common.Utils
{
    /// <summary>
    /// A message format with its arguments, kept apart so the receiver can translate the format
    /// and the enum arguments that carry resource keys (see Strings.T).
    /// </summary>
    public class LocalizedString
    {
        public string Format { get; set; }

        public object[] Arguments { get; set; }

        /// <summary>
        /// Resource keys of the enum arguments, slot by slot with Arguments; null when there are none.
        /// </summary>
        public object[] ResourceKeys { get; set; }

        public static bool IsNullOrEmpty(LocalizedString value)
        {
            return value == null || string.IsNullOrEmpty(value.Format);
        }

        public static string ToJson(LocalizedString value)
        {
            return value == null ? null : JsonConvert.SerializeObject(value);
        }

        public static LocalizedString FromJson(string json)
        {
            return json == null ? null : JsonConvert.DeserializeObject<LocalizedString>(json);
        }

        public override string ToString()
        {
            return this.ToFormattedString();
        }
    }
}
