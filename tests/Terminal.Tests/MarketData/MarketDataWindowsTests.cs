/*
 * Checks that the level 2 window adds the book presenter that its model's type asks for. The
 * window, its model and its settings backend are made without constructors, and their private
 * fields are filled by reflection. Views are Castle proxies over a Recorder, so the test can read
 * which view members each presenter called.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using Castle.DynamicProxy;
using Jalvivex.ClientTerminal.Framework.Manager;
using Jalvivex.ClientTerminal.Framework.Settings;
using Jalvivex.ClientTerminal.Framework.Settings.Applier;
using Jalvivex.ClientTerminal.Part.DynamicLevel2Control;
using Jalvivex.ClientTerminal.Part.Level2Control;
using Jalvivex.ClientTerminal.Part.Level2Form;
using Terminal.Tests.Shell;
using Xunit;

namespace Terminal.Tests.MarketData
{
    public class MarketDataWindowsTests
    {
        /// <summary>
        /// Writes every call down and answers it with another such fake of the interface it returns.
        /// </summary>
        private class Recorder : IInterceptor
        {
            /// <summary>
            /// A concurrent queue, so calls made from any thread are all recorded.
            /// </summary>
            public readonly ConcurrentQueue<string> Calls = new ConcurrentQueue<string>();

            public void Intercept(IInvocation invocation)
            {
                // Each entry is the method name followed by its arguments. Setting IsVertical to
                // true gives "set_IsVertical True", and CenterView with no arguments gives
                // "CenterView " with a trailing space.
                Calls.Enqueue(invocation.Method.Name + " " + string.Join(" ", invocation.Arguments));
                var type = invocation.Method.ReturnType;
                // A returned interface is another proxy over this same recorder, so calls on it
                // land in the same queue.
                invocation.ReturnValue = type.IsInterface ? new ProxyGenerator().CreateInterfaceProxyWithoutTarget(type, this) : null;
            }
        }

        private static void Set(object target, string field, object value)
        {
            var type = target.GetType();
            // GetField with NonPublic doesn't find a base class's private fields, so the loop
            // climbs base types until one declares the field. The name must exist somewhere up the
            // hierarchy.
            while (type.GetField(field, BindingFlags.NonPublic | BindingFlags.Instance) == null)
                type = type.BaseType;
            type.GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(target, value);
        }

        [Fact]
        public void TheLevel2WindowBuildsTheBookPresenterThatItsTypeAsksFor()
        {
            DesktopContext.Run(typeof(MarketDataWindowsTests), nameof(BookPresenterOfEachType));
        }

        public static void BookPresenterOfEachType()
        {
            // the window as its book view's Loaded finds it: the type on its model, its settings applied
            var window = (Level2FormPresenter)RuntimeHelpers.GetUninitializedObject(typeof(Level2FormPresenter));
            var model = (Level2FormModel)RuntimeHelpers.GetUninitializedObject(typeof(Level2FormModel));
            // Both callbacks do nothing, so applying settings has no side effects here.
            var applier = new ExtendedDeferredSettingsApplier<Level2FormSettings>((o, n) => { }, (s, p) => { });
            // made without its constructor, whose default fonts are Windows' own
            var backend = (Level2FormSettingsBackend)RuntimeHelpers.GetUninitializedObject(typeof(Level2FormSettingsBackend));
            backend.PersistId = "L2";
            // Settings are applied before any view is ready, as the window finds them when its
            // view loads.
            applier.ApplySettings((Level2FormSettings)backend.WrapBackend());
            var children = new Collection<IDisposablePresenter>();
            Set(window, "model", model);
            Set(window, "settingsApplier", applier);
            // The window adds each presenter it builds to this collection, which the asserts read.
            Set(window, "_childPresenters", children);
            var views = new Recorder();

            // Vertical gives a Level2Presenter whose view is told IsVertical true.
            model.Type = Level2Type.Vertical;
            window.NewLevel2ControlReady(new ProxyGenerator().CreateInterfaceProxyWithoutTarget<ILevel2View>(views));
            Assert.IsType<Level2Presenter>(children.Single());
            Assert.Contains("set_IsVertical True", views.Calls);

            model.Type = Level2Type.Dynamic;
            // Dynamic adds a second presenter, so the asserts look at the last one.
            window.NewLevel2ControlReady(new ProxyGenerator().CreateInterfaceProxyWithoutTarget<IDynamicLevel2ControlView>(views));
            var dynamic = Assert.IsType<DynamicLevel2ControlPresenter>(children.Last());
            // The window's centring reaches the dynamic view's CenterView; that call is already
            // recorded before the presenter is told its view is gone.
            window.CenterDynamicView();
            dynamic.HandleViewDestroyed();
            Assert.Contains("CenterView ", views.Calls);

            model.Type = Level2Type.Unset;
            // Unset has no presenter to build, and the call throws even with no view given.
            Assert.Throws<InvalidOperationException>(() => window.NewLevel2ControlReady(null));
        }
    }
}
