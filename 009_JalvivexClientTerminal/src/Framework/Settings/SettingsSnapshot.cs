/*
 * Captures a settings object and its whole parent chain as cloned backends, and later writes those
 * values back. Get stores the clones from the given settings up to the root, in that order; Apply
 * walks the same chain and applies the root first.
 */
using System;
using System.Collections.Generic;

namespace Jalvivex.ClientTerminal.Framework.Settings
{
    public class SettingsSnapshot : ISettingsSnapshot
    {
        private readonly ISettingsBackend[] backendSnapshots;

        private SettingsSnapshot(ISettingsBackend[] backendSnapshots)
        {
            this.backendSnapshots = backendSnapshots;
        }

        public static ISettingsSnapshot Get(ISettings settings)
        {
            if (settings == null)
                throw new ArgumentNullException("settings");

            var backends = new List<ISettingsBackend>(3);
            for (var current = settings; current != null; current = current.Parent)
            {
                var backend = current.Backend;
                backends.Add(backend.Clone());
            }
            return new SettingsSnapshot(backends.ToArray());
        }

        public void Apply(ISettings settings)
        {
            Apply(settings, backendSnapshots);
        }

        private void Apply(ISettings settings, ISettingsBackend[] backends)
        {
            // The chain must have as many levels as snapshots: a parent with one snapshot left, or
            // no parent with more left, throws. Example: child→parent→root with [c, p, r] applies
            // r to root, then p, then c.
            if ((settings.Parent != null) == (backends.Length == 1))
                throw new InvalidOperationException("Number of backend snapshots doesn't match number of settings objects.");

            if (backends.Length > 1)
            {
                var rest = new ISettingsBackend[backends.Length - 1];
                Array.Copy(backends, 1, rest, 0, rest.Length);
                Apply(settings.Parent, rest);
            }
            backends[0].Apply(settings);
        }
    }
}
