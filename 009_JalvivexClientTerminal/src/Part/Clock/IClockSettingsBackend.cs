/*
 * Backend side of the clock settings, which pairs CurrentType with its own HasValue flag.
 */
using Jalvivex.ClientTerminal.Framework.Settings;
using Jalvivex.Common.Time;

namespace Jalvivex.ClientTerminal.Part.Clock 
{
	public interface IClockSettingsBackend : IClockSettings, ISettingsBackend
	{
		bool CurrentTypeHasValue { get; set; } // Uses while settings deserialization
	}
}
