namespace Jalvivex.Common.Utils.Environment
{
	public static class OperatingSystemEnvironment
	{
		/// <summary>
		/// Milliseconds from one Environment.TickCount reading to another, right across the
		/// 32-bit wrap-around.
		/// </summary>
		public static int GetTickCount32Past(int previousTicks, int currentTicks)
		{
			return unchecked(currentTicks - previousTicks);
		}

		public static int GetTickCount32Past(int previousTicks)
		{
			return GetTickCount32Past(previousTicks, System.Environment.TickCount);
		}
	}
}
