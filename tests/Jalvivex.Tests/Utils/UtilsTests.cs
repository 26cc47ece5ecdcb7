using System.Linq;
using Jalvivex.Common.Utils.Trie;
using Xunit;

namespace Jalvivex.Tests.Utils
{
	public class UtilsTests
	{
		[Fact]
		public void TrieFindsValuesByPrefix()
		{
			var trie = new Trie<string>();
			trie.Add("aapl", "Apple");
			trie.Add("aal", "American");
			trie.Add("msft", "Microsoft");

			Assert.Equal(new[] { "American", "Apple" }, trie.GetFromPrefix("aa").OrderBy(x => x));
			Assert.Empty(trie.GetFromPrefix("x"));
			Assert.True(trie.Remove("aapl", "Apple"));
			Assert.Equal(new[] { "American" }, trie.GetFromPrefix("a"));
		}
	}
}
