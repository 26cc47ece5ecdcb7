/*
 * Wraps one column settings item for the columns editor's list. Header and IsVisible are read and
 * written by reflection through the PropertyInfos passed in. The item's own PropertyChanged is
 * relayed under these two names, and Dispose unhooks that relay.
 */
using System;
using System.ComponentModel;
using System.Reflection;

namespace Jalvivex.ClientTerminal.Part.Settings.Pane.Editors.ColumnsCollectionEditor
{
  /// <summary>
  /// One row of a columns editor: the column's header and whether it is visible, read and written
  /// through the two PropertyInfos and announced whenever the item changes them.
  /// </summary>
  public class ColumnItemViewModel : INotifyPropertyChanged, IDisposable
  {
    private readonly PropertyInfo headerPropertyInfo;
    private readonly PropertyInfo visibilityPropertyInfo;
    private readonly INotifyPropertyChanged item;

    public ColumnItemViewModel(PropertyInfo headerPropertyInfo, PropertyInfo visibilityPropertyInfo, INotifyPropertyChanged item)
    {
      this.headerPropertyInfo = headerPropertyInfo;
      this.visibilityPropertyInfo = visibilityPropertyInfo;
      this.item = item;
      item.PropertyChanged += OnItemPropertyChanged;
    }

    public event PropertyChangedEventHandler PropertyChanged;

    public INotifyPropertyChanged Item { get { return item; } }

    public string Header
    {
      // Convert.ToString turns a header of any type into text, and a null header becomes an empty
      // string.
      get { return Convert.ToString(headerPropertyInfo.GetValue(item, null)); }
    }

    public bool IsVisible
    {
      // The visibility property has to hold a bool, because the cast fails for any other type and
      // for null.
      get { return (bool)visibilityPropertyInfo.GetValue(item, null); }
      set { visibilityPropertyInfo.SetValue(item, value, null); }
    }

    private void OnItemPropertyChanged(object sender, PropertyChangedEventArgs e)
    {
      // Both checks always run, so if the two PropertyInfos share a name, one change raises both
      // notifications.
      if (e.PropertyName == headerPropertyInfo.Name)
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Header)));
      if (e.PropertyName == visibilityPropertyInfo.Name)
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(IsVisible)));
    }

    public void Dispose()
    {
      item.PropertyChanged -= OnItemPropertyChanged;
    }
  }
}
