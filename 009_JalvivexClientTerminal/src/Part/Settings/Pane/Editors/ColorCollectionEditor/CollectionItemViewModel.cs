using System;
using System.ComponentModel;
using System.Reflection;

namespace Jalvivex.ClientTerminal.Part.Settings.Pane.Editors.ColorCollectionEditor
{
  /// <summary>
  /// One row of a colour list editor: Value is the item's colour property, read and written through
  /// PropertyInfo, and announced whenever the item changes it.
  /// </summary>
  public class CollectionItemViewModel : INotifyPropertyChanged, IDisposable
  {
    private readonly PropertyInfo propertyInfo;
    private readonly INotifyPropertyChanged item;

    public CollectionItemViewModel(PropertyInfo propertyInfo, INotifyPropertyChanged item)
    {
      this.propertyInfo = propertyInfo;
      this.item = item;
      item.PropertyChanged += OnItemPropertyChanged;
    }

    public event PropertyChangedEventHandler PropertyChanged;

    public INotifyPropertyChanged Item { get { return item; } }

    public object Value
    {
      get { return propertyInfo.GetValue(item, null); }
      set { propertyInfo.SetValue(item, value, null); }
    }

    private void OnItemPropertyChanged(object sender, PropertyChangedEventArgs e)
    {
      if (e.PropertyName == propertyInfo.Name)
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Value)));
    }

    public void Dispose()
    {
      item.PropertyChanged -= OnItemPropertyChanged;
    }
  }
}
