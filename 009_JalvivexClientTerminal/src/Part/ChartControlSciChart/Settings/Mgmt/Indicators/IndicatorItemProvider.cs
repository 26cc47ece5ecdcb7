/*
 * Builds one static, shared list of indicator choices for a selector. Registered indicator types
 * whose metadata allows adding are sorted by display name. The add entry is then placed first and
 * the volume entry last, both outside the sorted order. Every provider instance exposes the same
 * collection.
 */
using Jalvivex.ClientApi.Data.NewHistory.Indicators.Metadata;
using Jalvivex.ClientTerminal.Framework;
using Jalvivex.ClientTerminal.Framework.Selector;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Jalvivex.ClientTerminal.Part.ChartControlSciChart.Settings.Mgmt.Indicators
{
	public class IndicatorItemProvider : ISelectorItemProvider<IndicatorItem> {
		private static readonly ObservableCollection<IndicatorItem> items;

		public ObservableCollection<IndicatorItem> Items => items;

		public object SyncRoot => new object();

		static IndicatorItemProvider()
		{
			List<IndicatorItem> itemList = new List<IndicatorItem>(IndicatorRegistry.IndicatorTypes.Count + 1);

			foreach (Type type in IndicatorRegistry.IndicatorTypes)
			{
				if (IndicatorMetadata.GetMetadata(type).CanBeAdded)
				{
					itemList.Add(new IndicatorItem(type));
				}
			}

			// Sorting comes before the two extra entries are placed, so they stay at the start and
			// end whatever their display names are.
			itemList.Sort((a, b) => a.DisplayName.CompareTo(b.DisplayName));

			itemList.Insert(0, new AddIndicatorItem());
			itemList.Add(new VolumeIndicatorItem());

			items = new ObservableCollection<IndicatorItem>(itemList);
		}
	}

	public class VolumeIndicatorItem : IndicatorItem
	{
		/// <summary>
		/// The label goes through Strings.T, which is applied to the text "Volumes".
		/// </summary>
		public override string DisplayName => Strings.T("Volumes");
	}
}
