/*
 * Immutable result of a range fetch, holding how the data was obtained and the points, which may
 * be null. DataPoints exposes the same points through the general point interface for callers that
 * don't know the concrete point type.
 */
namespace Jalvivex.Common.Data.Generic.Provider.Request
{
	using System;
	using System.Collections.Generic;
	using Jalvivex.Common.Data.Generic.Points;

	#pragma warning disable 1591
	public class DataResult<TX, TDataPoint> : IDataResult<TX, TDataPoint> where TX : IComparable where TDataPoint : IDataPoint<TX>
	{
		private readonly DataResultType resultType;
		private readonly IEnumerable<TDataPoint> data;

		public DataResult(DataResultType resultType, IEnumerable<TDataPoint> data)
		{
			this.resultType = resultType;
			this.data = data;
		}

		public DataResultType ResultType
		{
			get { return this.resultType; }
		}

		public IEnumerable<TDataPoint> Data
		{
			get { return this.data; }
		}

		public IEnumerable<IDataPoint<TX>> DataPoints
		{
			get
			{
				// A null Data yields null here rather than an empty sequence.
				if (this.data == null)
				{
					return null;
				}

				// Returns a lazy view over the stored sequence, so nothing is enumerated until the
				// caller iterates.
				return GeneralizePoints(this.data);
			}
		}

		private static IEnumerable<IDataPoint<TX>> GeneralizePoints(IEnumerable<TDataPoint> points)
		{
			foreach (TDataPoint point in points)
			{
				yield return point;
			}
		}
	}
	#pragma warning restore 1591
}
