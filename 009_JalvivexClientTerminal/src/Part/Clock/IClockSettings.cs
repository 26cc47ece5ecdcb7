/*
 * Clock settings holding a single ExchangeTime value, CurrentType.
 */
using Jalvivex.Common.Time;

namespace Jalvivex.ClientTerminal.Part.Clock 
{
	public interface IClockSettings
	{
		ExchangeTime CurrentType { get; set; }
	}
}
