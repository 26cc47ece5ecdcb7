/*
 * Code-behind of the settings pane. It binds the tree to the groups of the "Groups"
 * CollectionViewSource, exposes the editor pane and the tree model, and shows the selected node's
 * FullTitle as breadcrumbs. It forwards tree selection and the Revert, OK and Cancel clicks as
 * events to the presenter, and reads the registry to decide whether to replace the tree's inactive
 * selection brush.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using Jalvivex.ClientTerminal.Framework.Manager.Views;
using Jalvivex.ClientTerminal.Part.Settings.Window.ViewModels;
using Microsoft.Win32;

namespace Jalvivex.ClientTerminal.Part.Settings.Window
{
  /// <summary>
  /// Interaction logic for WindowPane.xaml
  /// </summary>
  public partial class WindowPane : UserControl, ISettingsWindowPane, IDispatcherObject
  {
    private readonly TreeViewModel treeViewModel = new TreeViewModel();

    public WindowPane()
    {
      InitializeComponent();
      // Adds a fixed brush under InactiveSelectionHighlightBrushKey, the key WPF uses for selected
      // items in an unfocused control, only when the registry check passes.
      if (FrameworkUtilities.CheckIf45Installed())
        WindowTree.Resources.Add(SystemColors.InactiveSelectionHighlightBrushKey, new SolidColorBrush((Color)ColorConverter.ConvertFromString("#3DDADADA")));
      // The tree shows the grouped view's Groups collection rather than a flat item list.
      WindowTree.ItemsSource = ((CollectionViewSource)MainGrid.Resources["Groups"]).View.Groups;
    }

    public Pane.IEditorPane EditorPane => ControlsPane;

    public TreeViewModel TreeViewModel => treeViewModel;

    public event Action<object> TreeViewSelected;
    public event Action RevertClicked;
    public event Action OkClicked;
    public event Action CancelClicked;

    /// <summary>
    /// Null clears the binding. Otherwise the text is bound to the node's FullTitle, so the
    /// breadcrumbs follow later title changes.
    /// </summary>
    public void SetBreadcrumbs(TreeViewItemBase currentItem)
    {
      if (currentItem == null)
      {
        BindingOperations.ClearBinding(Breadcrumbs, TextBlock.TextProperty);
        return;
      }

      var breadcrumbsBinding = new Binding
      {
        Source = currentItem,
        Path = new PropertyPath("FullTitle")
      };
      Breadcrumbs.SetBinding(TextBlock.TextProperty, breadcrumbsBinding);
    }

    private void WindowTreeSelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
    {
      // Passes the newly selected node, which can be null.
      TreeViewSelected?.Invoke(e.NewValue);
    }

    private void RevertButtonClick(object sender, RoutedEventArgs e)
    {
      RevertClicked?.Invoke();
    }

    private void OkButtonClick(object sender, RoutedEventArgs e)
    {
      OkClicked?.Invoke();
    }

    private void CancelButtonClick(object sender, RoutedEventArgs e)
    {
      CancelClicked?.Invoke();
    }

    /// <summary>
    /// GroupViewModel uses this dispatcher to move collection changes onto the UI thread.
    /// </summary>
    System.Windows.Threading.Dispatcher IDispatcherObject.Dispatcher => Dispatcher;

    public static class FrameworkUtilities
    {
      /// <summary>
      /// Reads "Release" under the 32-bit view of HKLM; a missing key or value gives false, and the
      /// value is cast to int.
      /// </summary>
      public static bool CheckIf45Installed()
      {
#pragma warning disable CA1416 // Validate platform compatibility
        using (var localMachine = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32))
        using (var backKey = localMachine.OpenSubKey("SOFTWARE\\Microsoft\\NET Framework Setup\\NDP\\v4\\Full\\"))
        {
          var value = backKey?.GetValue("Release");
          return value != null && (CheckFor45PlusVersion((int)value));
        }
#pragma warning restore CA1416
      }

      /// <summary>
      /// A Release value of 378389 or greater counts as installed.
      /// </summary>
      private static bool CheckFor45PlusVersion(int releaseKey)
      {
        return releaseKey >= 378389;
      }
    }

  }
}
