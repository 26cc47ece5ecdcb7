/*
 * Categories an activity log entry can carry, from errors and connection changes to order events.
 */
namespace Jalvivex.ClientApi.ActivityLogger
{
    public enum LogMessageType
    {
        Error,
        Disconnect,
        Connect,
        TextMessage,
        OrderSend,
        OrderUpdate,
        OrderReject,
        Empty
    }
}
