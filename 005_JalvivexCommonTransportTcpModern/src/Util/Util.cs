/*
 * Settings contracts read by MessageQueue and StreamTokenizer, plus the overflow policies that
 * MessageQueue.Enqueue chooses between.
 */
namespace Jalvivex.Common.Transport.Tcp.Modern2.Util
{
	public interface IMessageQueueSettingsProvider
	{
		MessageQueueOverflowBehavior Behavior { get; }
		int MaximumSize { get; }
	}

	public enum MessageQueueOverflowBehavior
	{
		Notify,
		DiscardAdded,
		RetireOldMessages,
		ClearQueue
	}

	public interface IStreamTokenizerSettingsProvider
	{
		long MaxMessageSize { get; }
		bool UseBigEndian { get; }
	}
}
