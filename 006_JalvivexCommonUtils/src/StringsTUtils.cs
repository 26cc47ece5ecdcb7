/*
 * Builds a key from the message, with CR, LF and tab escaped, followed by the sum of its char
 * codes; for example "ab" gives "ab195".
 */
namespace Jalvivex.Common.Utils
{
	public static class StringsTUtils
	{
		public static string GetResourceKey(string message)
		{
			message = message.Replace("\r", "\\r").Replace("\n", "\\n").Replace("\t", "\\t");
			var hash = 0;
			for (int i = 0; i < message.Length; i++)
			{
				hash += message[i];
			}
			return message + hash;
		}
	}
}
