/*
 * WPF user control whose code-behind only registers four dependency properties, a collapsed flag,
 * a bar display style and two widths, so XAML bindings or callers through ICollapsableControl can
 * set and read them. The constructor loads the markup; no logic reacts to property changes here.
 */
using System.Windows;
using System.Windows.Controls;
using Jalvivex.ClientTerminal.Framework.Wpf.Controls;
using Jalvivex.ClientTerminal.Part.ChartControlSciChart.Series.Bars;

namespace Jalvivex.ClientTerminal.Part.BarsStyleControl
{
	public partial class BarsStyleControlView : UserControl, ICollapsableControl
	{
		/// <summary>
		/// Registered with default false, so IsCollapsed reads false until a value is set or bound.
		/// </summary>
		public static readonly DependencyProperty IsCollapsedProperty = DependencyProperty.Register
		(
			nameof(IsCollapsed),
			typeof(System.Boolean),
			typeof(BarsStyleControlView), new PropertyMetadata(false)
		);

		public bool IsCollapsed
		{
			get { return (bool)GetValue(IsCollapsedProperty); }
			set { SetValue(IsCollapsedProperty, value); }
		}

		/// <summary>
		/// Default is BarsDisplayStyle.Candle when nothing sets the property.
		/// </summary>
		public static readonly DependencyProperty BarsStyleProperty = DependencyProperty.Register
		(
			nameof(BarsStyle),
			typeof(BarsDisplayStyle),
			typeof(BarsStyleControlView),
			new PropertyMetadata(BarsDisplayStyle.Candle)
		);

		public BarsDisplayStyle BarsStyle
		{
			get { return (BarsDisplayStyle)GetValue(BarsStyleProperty); }
			set { SetValue(BarsStyleProperty, value); }
		}

		/// <summary>
		/// Both width properties default to 0 until a value is supplied.
		/// </summary>
		public static readonly DependencyProperty FullWidthProperty = DependencyProperty.Register
		(
			nameof(FullWidth),
			typeof(double),
			typeof(BarsStyleControlView),
			new PropertyMetadata(0d)
		);

		public double FullWidth
		{
			get { return (double)GetValue(FullWidthProperty); }
			set { SetValue(FullWidthProperty, value); }
		}

		public static readonly DependencyProperty CollapsedWidthProperty = DependencyProperty.Register
		(
			nameof(CollapsedWidth),
			typeof(double),
			typeof(BarsStyleControlView),
			new PropertyMetadata(0d)
		);

		public double CollapsedWidth
		{
			get { return (double)GetValue(CollapsedWidthProperty); }
			set { SetValue(CollapsedWidthProperty, value); }
		}

		public BarsStyleControlView()
		{
			// Loads the XAML half of this partial class; named elements exist only after this
			// call.
			InitializeComponent();
		}
	}
}
