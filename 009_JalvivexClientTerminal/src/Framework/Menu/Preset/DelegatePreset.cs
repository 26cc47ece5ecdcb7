/*
 * Menu preset whose Execute simply invokes the action passed to the constructor.
 */
using System;

namespace Jalvivex.ClientTerminal.Framework.Menu.Preset
{
    public class DelegatePreset : MenuPresetBase
    {
        private readonly Action action;

        public DelegatePreset(Action action)
        {
            this.action = action;
        }

        public override void Execute()
        {
            action();
        }
    }
}
