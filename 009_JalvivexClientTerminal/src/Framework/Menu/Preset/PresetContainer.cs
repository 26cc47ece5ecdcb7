/*
 * Collects menu presets in insertion order. Add appends any number of presets and returns the
 * container so calls can be chained. Presets returns a read-only view over the same list, so later
 * additions show through it.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Jalvivex.ClientTerminal.Framework.Menu.Preset
{
    public class PresetContainer : IPresetContainer
    {
        private readonly List<IMenuPreset> presets = new List<IMenuPreset>(4);

        public IPresetContainer Add(params IMenuPreset[] presets)
        {
            this.presets.AddRange(presets);
            return this;
        }

        public IList<IMenuPreset> Presets
        {
            get { return new ReadOnlyCollection<IMenuPreset>(this.presets); }
        }
    }
}
