using System.Windows;
using System.Windows.Interactivity;
using Jalvivex.ClientTerminal.Part.ChartControlSciChart.View.Utils;

namespace Jalvivex.ClientTerminal.Part.ChartControlSciChart.View.Behaviours
{
	/// <summary>Binding listener that notifies when the child SciChartOverview is rendered and available for the user to manipulate</summary>
	/// <remarks>The behaviour should be applied to an <see cref="OverviewToggler"/> which hosts a SciChartOverview in its template.</remarks>
	public class ChartOverviewTogglerBehaviour : Behavior<OverviewToggler>
	{
		/// <summary>
		/// Registered as attached, yet read per instance through the change callback, which keeps
		/// the view model in a field.
		/// </summary>
		public static readonly DependencyProperty ViewModelProperty = DependencyProperty.RegisterAttached(
		"ViewModel", typeof(SciChartViewModel), typeof(ChartOverviewTogglerBehaviour), new PropertyMetadata(default(SciChartViewModel), OnViewModelPropertyChanged));
		/// <summary>
		/// Set only through the ViewModel property; the handler needs it set before the first
		/// height change.
		/// </summary>
		private SciChartViewModel _viewModel;

		/// <summary>
		/// Called after the behavior is attached to an AssociatedObject.
		/// </summary>
		/// <remarks>Override this to hook up functionality to the AssociatedObject.</remarks>
		protected override void OnAttached()
		{
			base.OnAttached();
			AssociatedObject.SizeChanged += AssociatedObjectSizeChanged;
		}

		/// <summary>
		/// Called when the behavior is being detached from its AssociatedObject, but before it has actually occurred.
		/// </summary>
		/// <remarks>Override this to unhook functionality from the AssociatedObject.</remarks>
		protected override void OnDetaching()
		{
			AssociatedObject.SizeChanged -= AssociatedObjectSizeChanged;
		}

		private void AssociatedObjectSizeChanged(object sender, SizeChangedEventArgs e)
		{
			if (e.HeightChanged)
			{
				// Only height changes are passed on; width changes are ignored.
				_viewModel.ChartOverviewTogglerHeight = e.NewSize.Height;
			}
		}

		private static void OnViewModelPropertyChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
		{
			((ChartOverviewTogglerBehaviour)dependencyObject)._viewModel = (SciChartViewModel)e.NewValue;
		}

		public static void SetViewModel(DependencyObject element, SciChartViewModel value)
		{
			element.SetValue(ViewModelProperty, value);
		}

		public static SciChartViewModel GetViewModel(DependencyObject element)
		{
			return (SciChartViewModel)element.GetValue(ViewModelProperty);
		}
	}
}
