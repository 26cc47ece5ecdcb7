/*
 * Online status of a user, as an enum with no named members.
 */
namespace Jalvivex.Common.Transport.Tcp.Messages.Data
{
	public enum UserOnlineStatus
	{
	}
}
