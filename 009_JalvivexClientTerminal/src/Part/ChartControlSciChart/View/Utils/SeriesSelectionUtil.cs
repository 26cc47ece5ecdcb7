/*
 * Declares an attached bool SeriesAreSelectable, false unless set, that XAML can place on any
 * UIElement. This class only stores and reads the value.
 */
using System.Windows;

namespace Jalvivex.ClientTerminal.Part.ChartControlSciChart.View.Utils
{
    public static class SeriesSelectionUtil
	{
		public static readonly DependencyProperty SeriesAreSelectableProperty = DependencyProperty.RegisterAttached(
			"SeriesAreSelectable", typeof (bool), typeof (SeriesSelectionUtil), new PropertyMetadata(false));

		public static void SetSeriesAreSelectable(UIElement element, bool value)
		{
			element.SetValue(SeriesAreSelectableProperty, value);
		}

		public static bool GetSeriesAreSelectable(UIElement element)
		{
			return (bool) element.GetValue(SeriesAreSelectableProperty);
		}
	}
}
