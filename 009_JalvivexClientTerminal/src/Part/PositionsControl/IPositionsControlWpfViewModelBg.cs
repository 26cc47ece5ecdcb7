/*
 * Groups the positions view model's Bg calls, and all five are marked IsAsync. They are three
 * event handlers for position changes, unrealized changes and resets, plus loading existing
 * positions and applying frontend settings.
 */
using Jalvivex.ClientApi.Exec;
using Jalvivex.ClientApi.Exec.Events;
using Jalvivex.ClientTerminal.Framework.Threading.Resolution;
using Jalvivex.ClientTerminal.Framework.Threading.Dispatcher;

namespace Jalvivex.ClientTerminal.Part.PositionsControl
{
    public interface IPositionsControlWpfViewModelBg
    {
        [IsAsync]
        void OnExecutionQueryServicePositionChanged(object sender, PositionChangedEventArgs e);

        [IsAsync]
        void OnResetExecutionServiceExecutionQueryReset(object sender, ExecutionResetEventArgs e);

        [IsAsync]
        void LoadExistingPosition();

        [IsAsync]
        void ApplySettingsImpl(IPositionsControlSettingsFrontend newsettings);

        /// <summary>
        /// This is a separate handler from the position-changed one, because it receives
        /// PositionUnrealizedChangedEventArgs instead.
        /// </summary>
        [IsAsync]
        void OnExecutionQueryServicePositionUnrealizedChanged(object sender, PositionUnrealizedChangedEventArgs e);
    }
}
