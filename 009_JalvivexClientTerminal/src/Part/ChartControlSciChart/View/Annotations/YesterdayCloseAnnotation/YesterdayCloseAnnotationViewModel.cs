/*
 * Wraps one YesterdayCloseAnnotation, bound to itself as DataContext, and places the line at close
 * price times lot size.
 */
using System.Windows;
using System.Windows.Data;
using Jalvivex.ClientTerminal.Framework.AutoNotify;
using SciChart.Charting.Visuals.Annotations;

namespace Jalvivex.ClientTerminal.Part.ChartControlSciChart.View.Annotations.YesterdayCloseAnnotation
{
	public class YesterdayCloseAnnotationViewModel : IAnnotationViewModel
	{
		private readonly YesterdayCloseAnnotation annotation;

		public YesterdayCloseAnnotationViewModel(double closePrice, double lotSize)
		{
			Model = AutoNotifyPropertyChangedProxyCreator.Instance.Create<YesterdayCloseAnnotationModel>();

			annotation = new YesterdayCloseAnnotation();
			annotation.SetBinding(FrameworkElement.DataContextProperty, new Binding { Source = this });

			Update(closePrice, lotSize);
		}
		public YesterdayCloseAnnotationModel Model
		{
			get;
		}
		public IAnnotation Annotation => annotation;

		public void Update(double closePrice, double lotSize) {
			Model.PreviousPrice = closePrice;
			Model.LotSize = lotSize;
			Draw();
		}
		/// <summary>
		/// Keeps the stored close price and redraws it with the new multiplier.
		/// </summary>
		public void UpdateLotSize(double lotSize) {
			Model.LotSize = lotSize;
			Draw();
		}

		private void Draw() {
			// Example: a close of 12.5 with lot size 100 puts both Y1 and Y2 at 1250, giving a
			// flat line.
			annotation.Y1 = annotation.Y2 = Model.PreviousPrice * Model.LotSize;
		}
	}
}
