using Jalvivex.Common.Transport.Interface.Util;
using Jalvivex.Config.Enums;

namespace Jalvivex.Common.Transport.Tcp.Modern2.Util
{
	/// <summary>
	/// Maps the configuration enum to the transport enum and back. The two directions are inverse
	/// only for the three listed members, and any unknown value falls back to
	/// Kick/DiscardException.
	/// </summary>
	public static class BehaviourTranslation
	{
		public static SendQueueOverflowBehavior Translate(this OutgoingOverfullBehavior b)
		{
			switch (b)
			{
				case OutgoingOverfullBehavior.Kick:
					return SendQueueOverflowBehavior.DiscardException;
				case OutgoingOverfullBehavior.Ignore:
					return SendQueueOverflowBehavior.ClearQueue;
				case OutgoingOverfullBehavior.ClearQueue:
					return SendQueueOverflowBehavior.RetireOldMessages;
			}
			return SendQueueOverflowBehavior.DiscardException;
		}

		public static OutgoingOverfullBehavior Translate(this SendQueueOverflowBehavior b)
		{
			switch (b)
			{
				case SendQueueOverflowBehavior.DiscardException:
					return OutgoingOverfullBehavior.Kick;
				case SendQueueOverflowBehavior.RetireOldMessages:
					return OutgoingOverfullBehavior.ClearQueue;
				case SendQueueOverflowBehavior.ClearQueue:
					return OutgoingOverfullBehavior.Ignore;
				default:
					return OutgoingOverfullBehavior.Kick;
			}
		}
	}
}
