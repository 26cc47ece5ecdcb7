/*
 * Static shutdown hook. RaiseAfterShutdown calls AfterShutdown subscribers with a null sender,
 * using a local copy of the delegate taken before the null check.
 */
using System;

using Jalvivex.ClientTerminal.Framework.Program.Restart;

namespace Jalvivex.ClientTerminal.Framework.Program
{
	public class ProgramManager
	{
		public static void RaiseAfterShutdown(EventArgs e)
		{
			var handler = AfterShutdown;
			handler?.Invoke(null, e);
		}

		public static event EventHandler AfterShutdown;

	}
}
