using System;

namespace Jalvivex.Common.Threading.Tasks
{
	/// <summary>
	/// Defines contract for a task that can be canceled.
	/// </summary>
	public interface ICancelableTask
	{
		/// <summary>
		/// Marks the task as canceled.
		/// </summary>
		void Cancel();

		/// <summary>
		/// Returns whether the task is marked as canceled.
		/// </summary>
		/// <value><c>true</c> if the task is marked as canceled; otherwise, <c>false</c>.</value>
		bool IsCanceled
		{
			// Stays true once Cancel has been called; this contract provides no way to reset it.
			get;
		}

		/// <summary>
		/// Notifies when the task is marked as canceled.
		/// </summary>
		event EventHandler Canceled;
	}
}
