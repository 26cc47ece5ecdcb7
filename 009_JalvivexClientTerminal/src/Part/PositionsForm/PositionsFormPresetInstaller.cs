/*
 * Adds two menu presets for the positions window type. One sets TableModeParameterKey to
 * AllPositions and the other to OpenPositions, and ItemPosition places them first and second. Both
 * use the given window type as presenter type, and they differ only in caption, table mode and
 * position.
 */
using System;
using System.Collections.Generic;
using Jalvivex.ClientTerminal.Framework.Menu.Preset;
using Jalvivex.ClientTerminal.Part.PositionsControl;

namespace Jalvivex.ClientTerminal.Part.PositionsForm
{
    public class PositionsFormPresetInstaller : PresetInstallerBase
    {
        public override void InstallPresets(Type windowType, IPresetContainer container)
        {
            container.Add(
                new WindowPreset(WindowManager) { Caption = "All Positions", Parameters = new Dictionary<string, object>
                {
                    { PositionsFormPresenter.TableModeParameterKey, PositionsTableMode.AllPositions }
                }, ItemPosition = 1, PresenterType = windowType },
                new WindowPreset(WindowManager) { Caption = "Open Positions", Parameters = new Dictionary<string, object>
                {
                    { PositionsFormPresenter.TableModeParameterKey, PositionsTableMode.OpenPositions  }
                }, ItemPosition = 2, PresenterType = windowType }
            );
        }
    }
}
