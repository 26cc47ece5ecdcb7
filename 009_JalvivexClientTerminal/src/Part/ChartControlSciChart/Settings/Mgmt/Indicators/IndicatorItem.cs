using System;
using System.ComponentModel;
using Jalvivex.ClientApi.Data.NewHistory.Indicators.Metadata;
using Jalvivex.ClientTerminal.Framework;
using Jalvivex.ClientTerminal.Framework.Selector;

namespace Jalvivex.ClientTerminal.Part.ChartControlSciChart.Settings.Mgmt.Indicators
{
	/// <summary>
	/// An indicator the user may add to a chart, shown under its metadata's display name.
	/// </summary>
	public class IndicatorItem : ISelectorItem
	{
		public IndicatorItem()
		{
		}

		public IndicatorItem(Type indicatorType)
		{
			IndicatorType = indicatorType;
		}

		public Type IndicatorType { get; }

		public virtual string DisplayName => IndicatorMetadata.GetMetadata(IndicatorType).DisplayName;

		/// <summary>
		/// Items never change, so nothing is raised.
		/// </summary>
		public event PropertyChangedEventHandler PropertyChanged { add { } remove { } }
	}

	/// <summary>
	/// The picker's first entry, which adds nothing.
	/// </summary>
	public class AddIndicatorItem : IndicatorItem
	{
		public override string DisplayName => Strings.T("Add indicator");
	}
}
