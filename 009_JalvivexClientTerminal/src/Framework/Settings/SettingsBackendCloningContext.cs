/*
 * Records, for one cloning pass, which clone was made for each original backend, so a backend
 * reached twice maps to the same clone.
 */
using System.Collections.Generic;

namespace Jalvivex.ClientTerminal.Framework.Settings
{
	public class SettingsBackendCloningContext : ISettingsBackendCloningContext
	{
		public bool TryGetClonedReference(ISettingsBackend original, out ISettingsBackend reference)
		{
			return referenceMap.TryGetValue(original, out reference);
		}

		public void RegisterClonedReference(ISettingsBackend original, ISettingsBackend reference)
		{
			// Add throws if the original is already registered, so look it up with
			// TryGetClonedReference first.
			referenceMap.Add(original, reference);
		}

		readonly Dictionary<ISettingsBackend, ISettingsBackend> referenceMap = new Dictionary<ISettingsBackend, ISettingsBackend>();
	}
}
