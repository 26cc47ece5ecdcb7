using System;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.CompilerServices;
using Castle.DynamicProxy;
using Jalvivex.ClientTerminal.Part.OrderTableControl;
using Jalvivex.Config.Reader.Impl.Inpc;
using Terminal.Tests.Shell;
using Xunit;

namespace Terminal.Tests.MarketData
{
    public class OrderTableSettingsTests
    {
        /// <summary>
        /// The orders grid's colours follow the settings it was given last: a colour edited there is announced to the
        /// grid, and one edited in the settings it was given before is not.
        /// </summary>
        [Fact]
        public void TheOrdersGridFollowsOnlyItsCurrentSettings()
        {
            Assert.Equal(new[] { "FilledOrderColor 255" }, (string[])DesktopContext.Run(typeof(OrderTableSettingsTests), nameof(Announced)));
        }

        public static string[] Announced()
        {
            // the stored settings' default font is a Windows Forms one, which can't be made here: they are taken unconstructed
            var old = InpcRollbackProxyCreator.Instance.Create<OrdersControlSettings>(RuntimeHelpers.GetUninitializedObject(typeof(OrdersControlSettingsBackend)));
            var current = InpcRollbackProxyCreator.Instance.Create<OrdersControlSettings>(RuntimeHelpers.GetUninitializedObject(typeof(OrdersControlSettingsBackend)));
            // the grid's view model makes a WPF collection view when constructed: it is taken unconstructed
            var grid = (OrderTableControlWpfViewModel)RuntimeHelpers.GetUninitializedObject(new ProxyGenerator().ProxyBuilder.CreateClassProxyType(typeof(OrderTableControlWpfViewModel), Type.EmptyTypes, ProxyGenerationOptions.Default));
            ((IOrderTableControlWpfViewModelBg)grid).ApplySettingsImpl(old);
            var oldView = grid.SettingsView;
            ((IOrderTableControlWpfViewModelBg)grid).ApplySettingsImpl(current);
            var seen = new List<string>();
            oldView.PropertyChanged += (s, e) => seen.Add("old " + e.PropertyName);
            grid.SettingsView.PropertyChanged += (s, e) =>
            {
                if (e.PropertyName == nameof(OrderTableControlSettings.FilledOrderColor))
                    seen.Add(e.PropertyName + " " + grid.SettingsView.FilledOrderColor.Value.B);
            };
            old.FilledOrderColor = Color.Red;
            current.FilledOrderColor = Color.Blue;
            return seen.ToArray();
        }
    }
}
