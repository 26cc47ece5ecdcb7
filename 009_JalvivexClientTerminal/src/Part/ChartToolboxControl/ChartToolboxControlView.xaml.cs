/*
 * A WPF user control that holds four values as dependency properties, a collapsed flag, a chart
 * mode and two widths, so that bindings and styles can set them. The constructor only loads the
 * markup. Until something sets them, the control is not collapsed, the mode is ChartMode.Undefined
 * and both widths are zero.
 */
using System.Windows;
using System.Windows.Controls;
using Jalvivex.ClientTerminal.Framework.Wpf.Controls;

namespace Jalvivex.ClientTerminal.Part.ChartToolboxControl
{
	/// <summary>
	/// Interaction logic for ChartToolboxControlView.xaml
	/// </summary>
	public partial class ChartToolboxControlView : UserControl, ICollapsableControl
	{
		public static readonly DependencyProperty IsCollapsedProperty =
			DependencyProperty.Register(nameof(IsCollapsed), typeof(bool), typeof(ChartToolboxControlView),
				new PropertyMetadata(false));

		/// <summary>
		/// UIPropertyMetadata is used here, while the other three properties use plain
		/// PropertyMetadata; the default is ChartMode.Undefined.
		/// </summary>
		public static readonly DependencyProperty ChartModeProperty = DependencyProperty.Register(
			nameof(ChartMode), typeof(ChartMode), typeof(ChartToolboxControlView), new UIPropertyMetadata(ChartMode.Undefined));

		public static readonly DependencyProperty CollapsedWidthProperty = DependencyProperty.Register(
			nameof(CollapsedWidth), typeof(double), typeof(ChartToolboxControlView), new PropertyMetadata((double) 0));

		public static readonly DependencyProperty FullWidthProperty = DependencyProperty.Register(
			nameof(FullWidth), typeof(double), typeof(ChartToolboxControlView), new PropertyMetadata((double) 0));

		/// <summary>
		/// Bindings and styles write through SetValue directly and skip these wrappers. Logic added
		/// to a setter would not run for them, so put any change handling in the property metadata
		/// instead.
		/// </summary>
		public bool IsCollapsed
		{
			get { return (bool) GetValue(IsCollapsedProperty); }
			set { SetValue(IsCollapsedProperty, value); }
		}

		public ChartMode ChartMode
		{
			get { return (ChartMode) GetValue(ChartModeProperty); }
			set { SetValue(ChartModeProperty, value); }
		}

		public double CollapsedWidth
		{
			get { return (double) GetValue(CollapsedWidthProperty); }
			set { SetValue(CollapsedWidthProperty, value); }
		}

		public double FullWidth
		{
			get { return (double) GetValue(FullWidthProperty); }
			set { SetValue(FullWidthProperty, value); }
		}

		public ChartToolboxControlView()
		{
			InitializeComponent();
		}
	}
}
