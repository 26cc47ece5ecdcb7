/*
 * Tests how chart annotation blocks feed the chart. The first test builds a CollectionManager over
 * two SimpleItemBlock instances and checks that its Collection holds the converted items of all
 * blocks, block by block, through adds, inserts, moves, removals and the removal of a block. The
 * other tests reach private members of OrdersAnnotationBlock by reflection, on an instance made
 * without running its constructor. Each sets only the fields its path reads: the hard-to-borrow
 * short-sell check, sending a held-back dragged replacement, and logging a failed send.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using Jalvivex.ClientApi.Exec;
using Jalvivex.ClientApi.Exec.Events;
using Jalvivex.ClientApi.Service;
using Jalvivex.ClientTerminal.Framework.Settings.Utils.Segmenting;
using Jalvivex.ClientTerminal.Part.ChartControlSciChart.Series;
using Jalvivex.ClientTerminal.Part.ChartControlSciChart.Settings;
using Jalvivex.ClientTerminal.Part.ChartControlSciChart.View.Annotations.Orders;
using Jalvivex.Common.Transport.Tcp.Messages.Data;
using NLog;
using NLog.Config;
using NLog.Targets;
using Xunit;
using static Terminal.Tests.Positions.AlertsServiceTests;

namespace Terminal.Tests.Charts
{
    /// <summary>
    /// The chart panel shows its annotation blocks through one collection manager: the blocks'
    /// items, converted, block after block.
    /// </summary>
    public class AnnotationBlocksTests
    {
        [Fact]
        public void BlocksMakeOneCollectionInBlockOrderAndFollowTheirChanges()
        {
            var first = new SimpleItemBlock<int>();
            var second = new SimpleItemBlock<int>();
            first.ItemCollection.Add(1);
            // Each int is shown as # followed by its value.
            var manager = new CollectionManager<string, int>(i => "#" + i);
            manager.AddItemBlock(first);
            manager.AddItemBlock(second);

            second.ItemCollection.Add(4);
            first.ItemCollection.Add(2);
            first.ItemCollection.Insert(0, 3);
            // first holds 3, 1, 2 after Add and Insert, and its items come before second's 4,
            // whatever order the changes were made in.
            Assert.Equal(new[] { "#3", "#1", "#2", "#4" }, manager.Collection);

            first.ItemCollection.Move(0, 2);
            first.ItemCollection.RemoveAt(0);
            // Move(0, 2) turns 3, 1, 2 into 1, 2, 3; RemoveAt(0) leaves 2, 3.
            Assert.Equal(new[] { "#2", "#3", "#4" }, manager.Collection);

            manager.RemoveItemBlock(first);
            second.ItemCollection.Clear();
            first.ItemCollection.Add(5);
            // Once removed, first's later changes are ignored, and second is empty, so nothing is
            // left.
            Assert.Empty(manager.Collection);
        }

        /// <summary>
        /// Private members are looked up by name, so after a rename GetMethod or GetField returns
        /// null and the test fails with NullReferenceException.
        /// </summary>
        private static object Call(OrdersAnnotationBlock block, string method, params object[] args) =>
            typeof(OrdersAnnotationBlock).GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(block, args);

        private static void Set(OrdersAnnotationBlock block, string field, object value) =>
            typeof(OrdersAnnotationBlock).GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(block, value);

        /// <summary>
        /// Answers the listed getters and null for anything else; IsActive is false, so each such
        /// order reads as no longer active.
        /// </summary>
        private static IReadonlyOrder Order(string id, Side side = Side.Buy) => Fake<IReadonlyOrder>(i => i.Method.Name switch
        {
            "get_Id" => id, "get_Symbol" => "AAA", "get_Side" => side, "get_IsActive" => false, "get_SegmentId" => Guid.Empty, _ => null
        });

        [Fact]
        public void OnlyAHardToBorrowShortSellHoldsBackTheDraggedReplacement()
        {
            // the check needs only the borrow service, so the block is taken unconstructed
            var block = (OrdersAnnotationBlock)RuntimeHelpers.GetUninitializedObject(typeof(OrdersAnnotationBlock));
            var state = BorrowState.HTB;
            // The lambda reads the captured state on every call, so changing state later changes
            // the service's answer.
            Set(block, "_easyToBorrowService", Fake<IEasyToBorrowService>(i => (BorrowState?)state));

            Assert.True((bool)Call(block, "IsHtbSellShort", Order("X", Side.SellShort)));
            // A buy is not held back under HTB, nor is a plain sell under ETB.
            Assert.False((bool)Call(block, "IsHtbSellShort", Order("X", Side.Buy)));
            state = BorrowState.ETB;
            Assert.False((bool)Call(block, "IsHtbSellShort", Order("X", Side.Sell)));
        }

        [Fact]
        public void AHeldBackReplacementIsSentWhenItsOrderTurnsInactiveAfterAnotherTrackedOrderDid()
        {
            var sent = new List<OrderRequest>();
            var block = (OrdersAnnotationBlock)RuntimeHelpers.GetUninitializedObject(typeof(OrdersAnnotationBlock));
            // The chart's ticker is AAA, matching the orders' symbol.
            Set(block, "_context", PanelLayerContext.Create(null, null, Fake<IChartSettingsFrontend>(i => i.Method.Name == "get_Ticker" ? "AAA" : null)));
            Set(block, "_uiResolver", Fake<IOrdersAnnotationBlockUi>());
            // X and Y are the tracked orders; only their ids matter, so the view models are null.
            Set(block, "_ordersAnnotationDictionary", new Dictionary<string, OrderAnnotationViewModel> { ["X"] = null, ["Y"] = null });
            // Records every request passed to SendOrder.
            Set(block, "_currentTraderExecutionService", Fake<IExecutionService>(i => { if (i.Method.Name == "SendOrder") sent.Add((OrderRequest)i.Arguments[0]); return null; }));
            Set(block, "_metricsSender", new SendOrderMetricsSender(Fake<IMetricsSender>()));
            var request = new OrderRequest("R", "AAA", default, Guid.Empty);
            // the line was dropped while the cancel of X, a hard-to-borrow short sell, is pending
            Set(block, "_draggedRequest", request);
            Set(block, "_htbSellShortOrderId", "X");

            Call(block, "OnExecutionServiceOrderUpdated", null, new OrderUpdatedEventArgs(Order("Y")));
            // Y turning inactive doesn't release the request, since it is held for X.
            Assert.Empty(sent);
            Call(block, "OnExecutionServiceOrderUpdated", null, new OrderUpdatedEventArgs(Order("X")));

            // X turning inactive sends the held request exactly once.
            Assert.Equal(new[] { request }, sent);
        }

        [Fact]
        public void AFailedSendOfTheDraggedReplacementIsLogged()
        {
            var log = new MemoryTarget();
            var config = new LoggingConfiguration();
            config.AddRuleForAllLevels(log);
            var block = (OrdersAnnotationBlock)RuntimeHelpers.GetUninitializedObject(typeof(OrdersAnnotationBlock));
            Set(block, "_logger", new LogFactory(config).GetLogger("orders"));
            // Every call on the service throws, so the send fails.
            Set(block, "_currentTraderExecutionService", Fake<IExecutionService>(i => throw new InvalidOperationException("rejected")));
            Set(block, "_metricsSender", new SendOrderMetricsSender(Fake<IMetricsSender>()));
            Set(block, "_draggedRequest", new OrderRequest("R", "AAA", default, Guid.Empty));

            Call(block, "SendDraggedRequest");

            // The failure becomes one log entry and doesn't propagate, since Call would otherwise
            // throw.
            Assert.Single(log.Logs);
        }
    }
}
