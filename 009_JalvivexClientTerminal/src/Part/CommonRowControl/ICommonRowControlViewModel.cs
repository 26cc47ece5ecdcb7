/*
 * Exposes the row's label-value cells as an observable collection, which raises change notices on
 * every insert, remove or move.
 */
using System.Collections.ObjectModel;

namespace Jalvivex.ClientTerminal.Part.CommonRowControl
{
    public interface ICommonRowControlViewModel
    {
        ObservableCollection<LabelValueCellViewModel> ItemsViewModelCollection { get; }
    } 
}
