/*
 * Maps between prices and the vertical pixel positions of fixed-height rows. A middle price is
 * anchored at middlePoint, each priceStep moves one rowHeight, and offsetRows shifts every row by
 * whole rows. Each setter stores its value and raises ViewPortChanged, except SetCenterPrice,
 * whose value only takes effect on the next CenterToPrice.
 */
using System;

namespace Jalvivex.ClientTerminal.Part.DynamicLevel2Control.Engine
{
	/// <summary>
	/// Class for handling and storing information about view port
	/// </summary>
	public class ViewPortManager
	{
		public void SetPriceStep(decimal priceStep)
		{
			this.priceStep = priceStep;
			FireViewPortChanged();
		}

		public void SetRowHeight(double rowHeight)
		{
			this.rowHeight = rowHeight;
			FireViewPortChanged();
		}

		/// <summary>
		/// Needs SetCenterPrice and SetHeight first; the MinValue sentinels mark fields that are
		/// still unset. The center row's top goes to (height - rowHeight)/2, so height 200 with
		/// rowHeight 20 gives 90, and any scroll offset is cleared.
		/// </summary>
		public void CenterToPrice()
		{
			if(centerPrice == decimal.MinValue)
				throw new InvalidOperationException("Cannot center without center price set");
			if(Math.Abs(height - double.MinValue) < double.Epsilon)
				throw new InvalidOperationException("Cannot center without height set");

			middlePoint = (height - rowHeight) / 2D;
			middlePrice = centerPrice;
			offsetRows = 0;

			FireViewPortChanged();
		}

		public void SetCenterPrice(decimal price)
		{
			centerPrice = price;
		}

		public void SetHeight(double height)
		{
			this.height = height;
			FireViewPortChanged();
		}

		/// <summary>
		/// Sets the offset to the given number of rows instead of adding to it.
		/// </summary>
		public void ChangeOffset(int steps)
		{
			offsetRows = steps;
			FireViewPortChanged();
		}

		#region Private vars

		private decimal centerPrice = decimal.MinValue;
		private decimal priceStep;
		private double rowHeight;
		private double height = double.MinValue;
		private decimal middlePrice;
		private double middlePoint;
		private int offsetRows;

		#endregion

		#region Public info getter

		public event EventHandler ViewPortChanged;

		private void FireViewPortChanged()
		{
			var handler = ViewPortChanged;
			if (handler != null) handler(this, new EventArgs());
		}

		/// <summary>
		/// Return price in rectangle {position+-rowHeight/2}
		/// </summary>
		/// <param name="position">position (from the left top corner)</param>
		/// <returns>price in point</returns>
		public decimal GetPriceByPosition(double position)
		{
			// Example with middlePoint 90, rowHeight 20, priceStep 0.5, middlePrice 100 and no
			// offset: position 50 gives ceiling(2) = 2 and price 101, position 69 still gives 101,
			// and position 70 gives 100.5, so each row owns the range [start, end).
			return (decimal) Math.Ceiling((middlePoint - position)/rowHeight - offsetRows)*priceStep + middlePrice;
		}

		public bool IsPriceVisible(decimal price)
		{
			var range = GetPositionByPrice(price);
			// Visible if the row spans the top edge, spans the bottom edge, or lies fully inside;
			// a row edge exactly on 0 or height still counts as lying inside.
			if (range.PositionStart < 0 && range.PositionEnd > 0) return true;
			if (range.PositionStart < height && range.PositionEnd > height) return true;
			if (range.PositionStart >= 0 && range.PositionStart < height && range.PositionEnd > 0 &&
			    range.PositionEnd <= height) return true;

			return false;
		}

		public PricePosition GetPositionByPrice(decimal price)
		{
			// Inverse of GetPriceByPosition. With the same numbers, price 101 is 2 steps above the
			// middle, which gives start 90 - 40 = 50 and end 70.
			var position = middlePoint - (double) (offsetRows + ((price - middlePrice)/priceStep))*rowHeight;

			return new PricePosition {PositionStart = position, PositionEnd = position + rowHeight};
		}

		public struct PricePosition
		{
			public double PositionStart;
			public double PositionEnd;

			public bool Equals(PricePosition other)
			{
				return PositionStart.Equals(other.PositionStart) && PositionEnd.Equals(other.PositionEnd);
			}

			public override bool Equals(object obj)
			{
				if (ReferenceEquals(null, obj)) return false;
				return obj is PricePosition && Equals((PricePosition) obj);
			}

			public override int GetHashCode()
			{
				unchecked
				{
					return (PositionStart.GetHashCode()*397) ^ PositionEnd.GetHashCode();
				}
			}

			public override string ToString()
			{
				return string.Format("PositionStart: {0}, PositionEnd: {1}", PositionStart, PositionEnd);
			}
		}

		#endregion
	}
}
