using Jalvivex.Common.Transport.Interface.Util;
using Jalvivex.Config.Enums;

namespace Jalvivex.Common.Transport.Tcp.Modern2.Util
{
	/// <summary>
	/// Maps the configuration enum to the transport enum and back. The two directions are inverse
	/// only for the three listed members, and any unknown value falls back to
	/// Disconnect/NotifyNewMessages.
	/// </summary>
	public static class BehaviourTranslation
	{
		public static SendQueueOverflowBehavior Translate(OutgoingOverfullBehavior b)
		{
			switch (b)
			{
				case OutgoingOverfullBehavior.Disconnect:
					return SendQueueOverflowBehavior.NotifyNewMessages;
				case OutgoingOverfullBehavior.WaitUntilRoom:
					return SendQueueOverflowBehavior.DiscardAllMessages;
				case OutgoingOverfullBehavior.DropOldestPackagesInQueue:
					return SendQueueOverflowBehavior.RetireOldestMessages;
			}
			return SendQueueOverflowBehavior.NotifyNewMessages;
		}

		public static OutgoingOverfullBehavior Translate(SendQueueOverflowBehavior b)
		{
			switch (b)
			{
				case SendQueueOverflowBehavior.NotifyNewMessages:
					return OutgoingOverfullBehavior.Disconnect;
				case SendQueueOverflowBehavior.RetireOldestMessages:
					return OutgoingOverfullBehavior.DropOldestPackagesInQueue;
				case SendQueueOverflowBehavior.DiscardAllMessages:
					return OutgoingOverfullBehavior.WaitUntilRoom;
				default:
					return OutgoingOverfullBehavior.Disconnect;
			}
		}
	}
}
