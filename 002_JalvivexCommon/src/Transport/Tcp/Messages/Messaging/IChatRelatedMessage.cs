namespace Jalvivex.Common.Transport.Tcp.Messages.Messaging
{
	/// <summary>
	/// Marks a message that belongs to a chat room.
	/// </summary>
	public interface IChatRelatedMessage
	{
	}
}
