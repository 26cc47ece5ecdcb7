/*
 * Keeps Items, a list of per-item view models, in step with a bound settings collection so an
 * editor can list and select its entries. Setting Collection stores it, unhooks the previous
 * source, rebuilds Items from scratch and then subscribes to CollectionChanged. After that, each
 * change notification is replayed onto Items by index, and a Reset rebuilds everything.
 * PropertyInfo must be set before Collection, because every item view model is built from it. An
 * item view model is disposed when it leaves Items and when this object is disposed.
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

namespace Jalvivex.ClientTerminal.Part.Settings.Pane.Editors.ColorCollectionEditor
{
  [Interceptor(typeof(AutoNotifyPropertyChangedInterceptor))]
  public abstract class ColorCollectionViewModel : AutoNotifyBaseClass, IDisposable
  {
    private readonly ObservableCollection<CollectionItemViewModel> items = new ObservableCollection<CollectionItemViewModel>();
    private IEnumerable collection;
    private INotifyCollectionChanged currentCollection;
    private CollectionItemViewModel selectedItem;

    public virtual ObservableCollection<CollectionItemViewModel> Items{ get { return items; } }

    public virtual IEnumerable Collection
    {
      get { return collection; }
      set
      {
        collection = value;
        SetCollection(value);
      }
    }

    public virtual CollectionItemViewModel SelectedItem
    {
      get { return selectedItem; }
      set
      {
        selectedItem = value;
        // IsItemSelected is computed from selectedItem, so its change has to be raised here by
        // hand.
        RaisePropertyChanged(nameof(IsItemSelected));
      }
    }

    public virtual bool IsItemSelected { get { return selectedItem != null; } }

    public virtual int SelectedIndex { get; set; }

    public virtual ICollectionInfo CollectionInfo { get; set; }

    public virtual string PropertyName { get; set; }

    public virtual PropertyInfo PropertyInfo { get; set; }

    /// <summary>
    /// The field is assigned before this runs, so it holds the new value even if a check throws. If
    /// the rebuild throws, the old source is already unhooked and the new one is never hooked.
    /// </summary>
    private void SetCollection(IEnumerable c)
    {
      if (c == null)
        throw new ArgumentNullException(nameof(c));

      if (!(c is INotifyCollectionChanged))
        throw new InvalidOperationException("ColorCollectionEditor supports only INotifyCollectionChanged collections");

      if (currentCollection != null)
        currentCollection.CollectionChanged -= OnCurrentCollectionCollectionChanged;

      currentCollection = c as INotifyCollectionChanged;
      BuildItemViewModels();
      currentCollection.CollectionChanged += OnCurrentCollectionCollectionChanged;
    }

    /// <summary>
    /// Existing view models are disposed and cleared before the PropertyInfo check, so a failed
    /// check leaves Items empty. Each source item is then appended at the end, which keeps Items in
    /// the source's order.
    /// </summary>
    private void BuildItemViewModels()
    {
      foreach (var item in items)
        item.Dispose();

      items.Clear();

      if (PropertyInfo == null) throw new InvalidOperationException("You must set the PropertyInfo property before setting Collection property.");

      foreach (var item in collection)
        InsertViewModel(items.Count, item);
    }

    /// <summary>
    /// A null item or one without INotifyPropertyChanged throws, and the error stops the whole
    /// rebuild or change replay.
    /// </summary>
    private void InsertViewModel(int index, object item)
    {
      var inpcItem = item as INotifyPropertyChanged;
      if (inpcItem == null)
        throw new NotImplementedException("ColorCollectionEditor doesn't support null collection items or non-INPC items");

      var bindingValue = new CollectionItemViewModel(PropertyInfo, inpcItem);
      items.Insert(index, bindingValue);
    }

    /// <summary>
    /// The view model leaves Items before it is disposed, so bound views never see a disposed
    /// entry.
    /// </summary>
    private void RemoveViewModelAt(int index)
    {
      var viewmodel = items[index];
      items.RemoveAt(index);
      viewmodel.Dispose();
    }

    /// <summary>
    /// Source indexes map one-to-one onto Items because both share the same order. For example,
    /// removing 2 items at OldStartingIndex 3 removes index 3 twice, since the first removal shifts
    /// the next item down into slot 3.
    /// </summary>
    private void OnCurrentCollectionCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
    {
      switch (e.Action)
      {
        case NotifyCollectionChangedAction.Add:
          for (var i = 0; i < e.NewItems.Count; i++)
          {
            object item = e.NewItems[i];
            InsertViewModel(e.NewStartingIndex + i, item);
          }
          break;
        case NotifyCollectionChangedAction.Move:
          for (var i = 0; i < e.NewItems.Count; i++)
            items.Move(e.OldStartingIndex + i, e.NewStartingIndex + i);
          break;
        case NotifyCollectionChangedAction.Remove:
          for (var i = 0; i < e.OldItems.Count; i++)
            RemoveViewModelAt(e.OldStartingIndex);
          break;
        // Old entries are removed at OldStartingIndex first, then new ones are inserted from
        // NewStartingIndex.
        case NotifyCollectionChangedAction.Replace:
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
    /// Items are disposed but left in the list.
    /// </summary>
    public virtual void Dispose()
    {
      if (currentCollection != null)
        currentCollection.CollectionChanged -= OnCurrentCollectionCollectionChanged;

      foreach (var item in items)
        item.Dispose();
    }
  }
}
