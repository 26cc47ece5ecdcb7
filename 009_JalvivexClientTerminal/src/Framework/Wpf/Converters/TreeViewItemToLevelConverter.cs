/*
 * Computes how deeply a TreeViewItem is nested by walking up through the items controls that own
 * each container.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using JetBrains.Annotations;


namespace Jalvivex.ClientTerminal.Framework.Wpf.Converters
{
  [ValueConversion(typeof (TreeViewItem), typeof (int))]
  public class TreeViewItemToLevelConverter : IValueConverter
  {
    [NotNull]
    public object Convert( [NotNull] object value, [NotNull] Type targetType
                         , object parameter, [NotNull] CultureInfo culture)
    {
      return CountLevels((TreeViewItem)value);
    }

    /// <summary>
    /// Each step adds one and moves to the owning ItemsControl. The walk stops at the first owner
    /// that is not a TreeViewItem, normally the TreeView, so a top-level item gives 1 and its child
    /// gives 2.
    /// </summary>
    private static int CountLevels( [NotNull] DependencyObject obj, int acc = 0)
    {
      var treeViewItem = obj as TreeViewItem;
      if (treeViewItem != null)
      {
        return CountLevels(ItemsControl.ItemsControlFromItemContainer(treeViewItem), acc + 1);
      }
      else
      {
        return acc;
      }
    }

    public object ConvertBack( [NotNull] object value, [NotNull] Type targetType
                             , object parameter, [NotNull] CultureInfo culture)
    {
      throw new NotSupportedException();
    }
  }
}
