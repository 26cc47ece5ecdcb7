/*
 * Starts a background thread at construction that blocks until every given event is set, then runs
 * the action once and records the outcome in State.
 */
using System;
using System.Threading;
using NLog;

namespace Jalvivex.Common.Sequencing
{
	public abstract class SequencerBase
	{
		private static readonly Logger logger = LogManager.GetCurrentClassLogger();
		private readonly Thread runner;
		private readonly WaitHandle[] events;
		private readonly Action action;
		private SequencerState state;

		public SequencerState State
		{
			get { return state; }
		}

		protected SequencerBase(Action runAfter, params ManualResetEvent[] theseEvents)
		{
			if (theseEvents.Length == 0)
			{
				throw new ArgumentException("Event list can't be empty", "theseEvents");
			}
			action = runAfter;

			events = new WaitHandle[theseEvents.Length];

			// The events are copied, so later changes to the caller's array don't change what is
			// waited on.
			Array.Copy(theseEvents, events, theseEvents.Length);
			runner = new Thread(Run)
			{
				IsBackground = true,
				Name = "Sequencer"
			};
			runner.Start();
		}

		private void Run()
		{
			// State is first set on the runner thread, so just after construction it can still
			// hold its default value.
			state = SequencerState.Waiting;
			try
			{
				// WaitAll accepts at most 64 handles; a larger list throws here, and the sequencer
				// ends as Failed.
				WaitHandle.WaitAll(events);
				state = SequencerState.Executing;
				action.Invoke();
				state = SequencerState.Completed;
			}
			catch (Exception e)
			{
				state = SequencerState.Failed;
				logger.Fatal(e, "Exception while executing sequence");
			}
		}

		/// <summary>
		/// The default of -1 waits without limit; the method returns false if the timeout ends
		/// before the runner thread finishes.
		/// </summary>
		public bool Join(int millisecondsTimeout = -1)
		{
			return runner.Join(millisecondsTimeout);
		}
	}
}
