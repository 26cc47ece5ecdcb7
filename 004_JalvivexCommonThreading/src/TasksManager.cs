using System;
using System.Threading.Tasks;
using NLog;

namespace Jalvivex.Common.Threading
{
	/// <summary>
	/// Runs work off the caller's thread: all at once, or one at a time in the order given. A
	/// failing action is logged and does not stop the ones after it.
	/// </summary>
	public class TasksManager
	{
		private static readonly Logger logger = LogManager.GetCurrentClassLogger();
		private readonly bool concurrent;
		private readonly object sync = new object();
		private Task last = Task.CompletedTask;

		/// <param name="concurrent">false runs the actions one at a time, in the order given</param>
		public TasksManager(bool concurrent)
		{
			this.concurrent = concurrent;
		}

		public Task RunAsync(Action action)
		{
			if (concurrent)
				return Task.Run(() => Run(action));
			lock (sync)
				return last = last.ContinueWith(_ => Run(action), TaskScheduler.Default);
		}

		private static void Run(Action action)
		{
			try
			{
				action();
			}
			catch (Exception e)
			{
				logger.Error(e, "Task failed");
			}
		}
	}
}
