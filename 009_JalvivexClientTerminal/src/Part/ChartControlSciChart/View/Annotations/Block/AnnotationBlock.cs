/*
 * Holds a block's annotation view models in one observable collection, created once and exposed by
 * reference so subclasses and callers change its contents.
 */
using System.Collections.ObjectModel;
using Jalvivex.ClientTerminal.Framework.Settings.Utils.Segmenting;

namespace Jalvivex.ClientTerminal.Part.ChartControlSciChart.View.Annotations.Block
{
    public class AnnotationBlock: IItemBlock<IAnnotationViewModel>
    {
        public ObservableCollection<IAnnotationViewModel> ItemCollection => itemCollection;

        readonly ObservableCollection<IAnnotationViewModel> itemCollection = new ObservableCollection<IAnnotationViewModel>();
    }
}
