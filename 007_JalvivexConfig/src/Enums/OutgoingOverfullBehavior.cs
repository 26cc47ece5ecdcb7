/*
 * Values for IServerProperties.OverfullBehavior, which sits next to MaxOutgoingQueueLength.
 */
namespace Jalvivex.Config.Enums
{
    public enum OutgoingOverfullBehavior
    {
        Kick,
        ClearQueue,
        Ignore
    }
}
