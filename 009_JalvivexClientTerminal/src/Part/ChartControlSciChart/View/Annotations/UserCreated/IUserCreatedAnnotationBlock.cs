/*
 * Splits the user-drawn annotation block into two contracts. The background side resubscribes and
 * returns an annotation settings collection. The UI side applies add, remove and move
 * notifications by index, clears, or swaps in a whole new collection.
 */
using System.Collections.ObjectModel;
using Jalvivex.ClientTerminal.Part.ChartControlSciChart.Settings;

namespace Jalvivex.ClientTerminal.Part.ChartControlSciChart.View.Annotations.UserCreated
{
    public interface IUserCreatedAnnotationBlockBg
    {
        ObservableCollection<IAnnotationSettings> ResubscribeAnnotations();
    }

    public interface IUserCreatedAnnotationBlockUI
    {
        void OnAnnotationAdded(IAnnotationSettings item, int index);
        void OnAnnotationRemoved(IAnnotationSettings item, int oldIndex);
        void OnAnnotationMoved(IAnnotationSettings item, int oldIndex, int newIndex);

        void ClearAnnotations();

        void UpdateAnnotations(ObservableCollection<IAnnotationSettings> newCollection);
    }
}
