/*
 * Plain holder that ties a persisted id and a link group name to a linkable window.
 */
namespace Jalvivex.ClientTerminal.Framework.Linkage
{
	public class LinkableItem
	{
		public string PersistId { get; set; }
		public string LinkGroup { get; set; }
		public ILinkableWindow Window { get; set; }
	}
}
