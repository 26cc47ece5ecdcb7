namespace Jalvivex.Common.Data.Generic.Provider
{
	using System;
	using Jalvivex.Common.Data.Generic.Points;

	#pragma warning disable 1591
	/// <summary>A record to remember the point updates handlers that were registered with the data manager.</summary>
	public class PointHandlerRecord<TX, TDataPoint> : IDisposable where TX : IComparable where TDataPoint : IDataPoint<TX>
	{
		/// <summary>
		/// Wraps one registered update handler so its owner can learn of disposal through the
		/// Disposed event.
		/// </summary>
		private readonly Action<IPointUpdateData<TX, TDataPoint>> pointHandler;

		public PointHandlerRecord(Action<IPointUpdateData<TX, TDataPoint>> pointHandler)
		{
			this.pointHandler = pointHandler;
		}

		/// <summary>Gets the raw point handler.</summary>
		/// <seealso cref="CallHandler"/>
		public Action<IPointUpdateData<TX, TDataPoint>> PointHandler
		{
			get { return this.pointHandler; }
		}

		/// <summary>Calls point handler. Ignores any handler-specific filtering criteria.</summary>
		/// <param name="pointData">The point data to provide to the handler.</param>
		public void CallHandler(IPointUpdateData<TX, TDataPoint> pointData)
		{
			this.pointHandler(pointData);
		}

		/// <summary>A disposal notification event.</summary>
		public event EventHandler Disposed;

		protected virtual void OnDisposed()
		{
			this.Disposed?.Invoke(this, EventArgs.Empty);
		}

		/// <summary>
		/// Disposal only raises Disposed; removing the handler is left to whoever listens.
		/// </summary>
		public void Dispose()
		{
			OnDisposed();
		}
	}
	#pragma warning restore 1591
}
