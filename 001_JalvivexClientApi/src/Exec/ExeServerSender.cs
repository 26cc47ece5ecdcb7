/*
 * Forwards new orders, replace requests and cancel requests to the execution server over the bus,
 * always addressing them to "ExecutionServer" by name. After each send it writes a record to both
 * the NLog log and the activity log. The batch cancel overload hands each element to the
 * single-cancel overload, so every cancel is sent and logged on its own.
 */
namespace Jalvivex.ClientApi.Exec
{
    using Common.Service.Orders;

    using Common.Transport.Bus;
    using Common.Transport.Tcp.Messages;
    using ActivityLogger;
    using System.Linq;
    using Jalvivex.Common.Transport.Tcp.Messages.Data;
    using Jalvivex.Common.Transport.Tcp.Messages.Data.Base;

    public class ExeServerSender : IOrdersSender
    {
        private static readonly NLog.Logger Logger = NLog.LogManager.GetCurrentClassLogger();
        private readonly IBus _bus;
        private readonly IActivityLogWriter _activityLog;

        public ExeServerSender(IBus bus, IActivityLogWriter activityLog)
        {
            _bus = bus;
            _activityLog = activityLog;
        }

        public bool Send(CancelOrder[] cancelOrders)
        {
            // An empty batch sends nothing and writes only a notice to the activity log; otherwise
            // each cancel is sent in array order.
            if (!(cancelOrders.Any()))
            {
                _activityLog.AddLogRecord("[ExeServerSender] There are no orders to cancel!", LogMessageType.OrderSend);
            }
            else
            {
                foreach (var cancelOrder in cancelOrders)
                {
                    this.Send(cancelOrder);
                }
            }
            // True exactly when something was sent: three cancels give three bus sends and true,
            // an empty array gives false.
            return cancelOrders.Any();
        }

        public void Send(ReplaceOrder replace)
        {
            // The send comes first, so if SendTo throws, no log record claims the message went
            // out; the same order holds in the other Send overloads.
            _bus.SendTo(replace, "ExecutionServer");
            Logger.Info("Replace Order sent to ExeServer. OldId={0}, NewOrder={1}", replace.OldId, replace.NewOrder);
            _activityLog.AddLogRecord($"[ExeServerSender] Replace Order sent to ExeServer. OldId={replace.OldId}, NewOrder={replace.NewOrder}", LogMessageType.OrderSend);
        }

        public void Send(Order order)
        {
            _bus.SendTo(order, "ExecutionServer");
            Logger.Info("Order sent to ExeServer {0}", order);
            _activityLog.AddLogRecord($"[ExeServerSender] Order sent to ExeServer {order}", LogMessageType.OrderSend);
        }

        public void Send(CancelOrder cancelOrder)
        {
            _bus.SendTo(cancelOrder, "ExecutionServer");
            Logger.Info("Cancel Order {0} for ticker {1} has been sent to ExeServer", cancelOrder.Id, cancelOrder.Symbol);
            _activityLog.AddLogRecord("[ExeServerSender] Cancel Order for ticker sent to ExeServer " + cancelOrder.Symbol + ", N " + cancelOrder.Id, LogMessageType.OrderSend);
        }
    }
}
