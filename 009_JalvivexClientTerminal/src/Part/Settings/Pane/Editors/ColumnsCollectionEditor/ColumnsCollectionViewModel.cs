/*
 * Mirrors a bound settings collection as ColumnItemViewModel entries for a columns editor, with a
 * selected item and index. Each entry is built from two reflected properties, header and
 * visibility, and both must be set before Collection. Assigning Collection unhooks the previous
 * source, rebuilds Items in source order and then subscribes to its CollectionChanged event. Later
 * add, move, remove and replace notifications are applied to Items at the same indexes, and a
 * reset rebuilds the list. Entries are disposed when removed or rebuilt and when this object is
 * disposed.
 */
using System;
using System.Collections;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Reflection;

using Jalvivex.ClientTerminal.Framework.AutoNotify;
using Jalvivex.ClientTerminal.Part.Settings.Pane.Editors.CollectionInfo;
using Castle.Core;

namespace Jalvivex.ClientTerminal.Part.Settings.Pane.Editors.ColumnsCollectionEditor
{
  [Interceptor(typeof(AutoNotifyPropertyChangedInterceptor))]
  public class ColumnsCollectionViewModel : AutoNotifyBaseClass, IDisposable
  {
    private readonly ObservableCollection<ColumnItemViewModel> items = new ObservableCollection<ColumnItemViewModel>();
    private IEnumerable collection;
    private INotifyCollectionChanged currentCollection;
    private ColumnItemViewModel selectedItem;

    public virtual ObservableCollection<ColumnItemViewModel> Items { get { return items; } }

    public virtual IEnumerable Collection
    {
      get { return collection; }
      set
      {
        collection = value;
        SetCollection(value);
      }
    }

    public virtual ColumnItemViewModel SelectedItem
    {
      get { return selectedItem; }
      set
      {
        selectedItem = value;
        // IsItemSelected depends only on selectedItem, so a change must be raised for it whenever
        // this setter runs.
        RaisePropertyChanged(nameof(IsItemSelected));
      }
    }

    public virtual bool IsItemSelected { get { return selectedItem != null; } }

    public virtual int SelectedIndex { get; set; }

    public virtual ICollectionInfo CollectionInfo { get; set; }

    public virtual string HeaderPropertyName { get; set; }

    public virtual string VisibilityPropertyName { get; set; }

    public virtual PropertyInfo HeaderPropertyInfo { get; set; }

    public virtual PropertyInfo VisibilityPropertyInfo { get; set; }

    /// <summary>
    /// Null and non-notifying sources throw before any state changes, but the Collection field has
    /// already taken the value. The rebuild runs before subscribing, so if it throws the old source
    /// is already unhooked and nothing is hooked.
    /// </summary>
    private void SetCollection(IEnumerable c)
    {
      if (c == null)
        throw new ArgumentNullException(nameof(c));

      if (!(c is INotifyCollectionChanged))
        throw new InvalidOperationException(@"ColumnsCollectionEditor supports only INotifyCollectionChanged collections");

      if (currentCollection != null)
        currentCollection.CollectionChanged -= OnCurrentCollectionCollectionChanged;

      currentCollection = c as INotifyCollectionChanged;
      BuildItemViewModels();
      currentCollection.CollectionChanged += OnCurrentCollectionCollectionChanged;
    }

    /// <summary>
    /// The old entries are disposed and cleared first, so a failed property check below leaves
    /// Items empty rather than stale.
    /// </summary>
    private void BuildItemViewModels()
    {
      foreach (var item in items)
        item.Dispose();

      items.Clear();

      // Each entry reads both properties, so both checks must pass before any item is created.
      if (HeaderPropertyInfo == null) throw new InvalidOperationException(@"You must set the HeaderPropertyInfo property before setting Collection property.");
      if (VisibilityPropertyInfo == null) throw new InvalidOperationException(@"You must set the VisibilityPropertyInfo property before setting Collection property.");

      foreach (var item in collection)
        InsertViewModel(items.Count, item);
    }

    /// <summary>
    /// The item must implement INotifyPropertyChanged; null items or items without it throw
    /// NotImplementedException.
    /// </summary>
    private void InsertViewModel(int index, object item)
    {
      var inpcItem = item as INotifyPropertyChanged;
      if (inpcItem == null)
        throw new NotImplementedException(@"ColorCollectionEditor doesn't support null collection items or non-INPC items");

      var bindingValue = new ColumnItemViewModel(HeaderPropertyInfo, VisibilityPropertyInfo, inpcItem);
      items.Insert(index, bindingValue);
    }

    private void RemoveViewModelAt(int index)
    {
      var viewmodel = items[index];
      items.RemoveAt(index);
      viewmodel.Dispose();
    }

    /// <summary>
    /// Each branch relies on Items having exactly the source's order and count, so source indexes
    /// work unchanged on Items.
    /// </summary>
    private void OnCurrentCollectionCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
    {
      switch (e.Action)
      {
        case NotifyCollectionChangedAction.Add:
          for (var i = 0; i < e.NewItems.Count; i++)
          {
            var item = e.NewItems[i];
            InsertViewModel(e.NewStartingIndex + i, item);
          }
          break;
        case NotifyCollectionChangedAction.Move:
          // Each moved item shifts by the same offset. For example, a move from 1 to 4 moves
          // Items[1] to 4.
          for (var i = 0; i < e.NewItems.Count; i++)
            items.Move(e.OldStartingIndex + i, e.NewStartingIndex + i);
          break;
        case NotifyCollectionChangedAction.Remove:
          // Every removal uses the same start index because the list closes up after each one.
          // Removing 3 items from 0 takes index 0 three times.
          for (var i = 0; i < e.OldItems.Count; i++)
            RemoveViewModelAt(e.OldStartingIndex);
          break;
        case NotifyCollectionChangedAction.Replace:
          // Old entries go first, then new ones are inserted from NewStartingIndex onward.
          for (var i = 0; i < e.OldItems.Count; i++)
            RemoveViewModelAt(e.OldStartingIndex);
          for (var i = 0; i < e.NewItems.Count; i++)
          {
            var item = e.NewItems[i];
            InsertViewModel(e.NewStartingIndex + i, item);
          }
          break;
        case NotifyCollectionChangedAction.Reset:
          BuildItemViewModels();
          break;
      }
    }

    /// <summary>
    /// Unhooking stops further notifications from reaching disposed entries, which are left in
    /// Items.
    /// </summary>
    public void Dispose()
    {
      if (currentCollection != null)
        currentCollection.CollectionChanged -= OnCurrentCollectionCollectionChanged;

      foreach (var item in items)
        item.Dispose();
    }
  }
}
