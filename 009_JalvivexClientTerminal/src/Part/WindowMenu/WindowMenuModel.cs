/*
 * Builds the main menu model: a list of root menus ordered by Position, fixed Session, Layouts and
 * Help menus, and a Windows menu whose children come from several item blocks held by a
 * CollectionManager. At construction it reflects over loaded assemblies for IMenuAware types
 * carrying MenuWindowAttribute and turns each attribute into a command that opens the window
 * through the window manager. Afterwards it listens to PresenterCreated to add an entry under
 * Existing for windows whose menu entry is not a singleton, and removes that entry when the
 * presenter is disposing; these collection edits go through the observer's InvokeIfRequired.
 */
using Jalvivex.ClientTerminal.Framework;
using Jalvivex.ClientTerminal.Framework.AutoNotify;
using Jalvivex.ClientTerminal.Framework.Layout;
using Jalvivex.ClientTerminal.Framework.Manager;
using Jalvivex.ClientTerminal.Framework.Manager.Views;
using Jalvivex.ClientTerminal.Framework.Menu;
using Jalvivex.ClientTerminal.Framework.Program;
using Jalvivex.ClientTerminal.Framework.Settings.Utils.Segmenting;
using Jalvivex.ClientTerminal.Framework.Wpf;
using Jalvivex.ClientTerminal.Part.MainForm;
using Microsoft.Win32;
using NLog;
using SciChart.Charting.Common.Helpers;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using System.Collections.ObjectModel;

namespace Jalvivex.ClientTerminal.Part.WindowMenu
{
    public class WindowMenuModel : IDisposable
    {
        private static readonly Logger logger = LogManager.GetCurrentClassLogger();

        private readonly IWindowManagerEx windowManager;
        private readonly IMainFormObserver observer;
        private readonly ILayoutManager layoutManager;
        private readonly ICloseMinimizeManager closeMinimizeManager;

        /// <summary>
        /// Produces the Windows menu's children from the registered item blocks; the projection
        /// passes each item through unchanged.
        /// </summary>
        private readonly CollectionManager<MenuItemModel, MenuItemModel> 
            windowsMenuCollection;
        private readonly IItemBlock<MenuItemModel> newWindowItemsBlock;
        private readonly IItemBlock<MenuItemModel> singleWindowsItemsBlock;
        private readonly IItemBlock<MenuItemModel> settingsItemsBlock;
        private readonly IItemBlock<MenuItemModel> openedWindowsItemsBlock;
        private readonly IItemBlock<MenuItemModel> toolsItemsBlock;

        /// <summary>
        /// Keyed by assembly-qualified type name; gathers every MenuWindowAttribute found on that
        /// type during the scan.
        /// </summary>
        private readonly Dictionary<string, List<MenuWindowAttribute>> typeMenuData = new Dictionary<string, List<MenuWindowAttribute>>();
        private readonly ObservableCollection<MenuItemModel> menus = new ObservableCollection<MenuItemModel>();

        /// <summary>
        /// Root menus by the name they were inserted under; lets CreateRootMenuIfNeeded reuse a
        /// root that already exists.
        /// </summary>
        private readonly Dictionary<string, MenuItemModel> menuByName = new Dictionary<string, MenuItemModel>();

        public WindowMenuModel(IWindowManagerEx windowManager, IMainFormObserver observer, ILayoutManager layoutManager, ICloseMinimizeManager closeMinimizeManager)
        {
            this.windowManager = windowManager;
            this.observer = observer;
            this.layoutManager = layoutManager;
            this.closeMinimizeManager = closeMinimizeManager;

            windowsMenuCollection = new CollectionManager<MenuItemModel, MenuItemModel>(inner => inner);

            // Blocks are registered in a fixed order: new-window entries, singleton windows, the
            // Existing expander, settings, then tools, with separator blocks between them; the
            // separators and the expander are handed a block's item collection rather than the
            // block itself.
            newWindowItemsBlock = new MenuItemBlock();
            singleWindowsItemsBlock = new MenuItemBlock();
            openedWindowsItemsBlock = new MenuItemBlock();
            settingsItemsBlock = new MenuItemBlock();
            toolsItemsBlock = new MenuItemBlock();

            windowsMenuCollection.AddItemBlock(newWindowItemsBlock);

            // The New caption is added before the scan, so the sorted new-window items appended
            // later follow it.
            var newWindowCaptionItem = 
                AutoNotifyPropertyChangedProxyCreator.Instance.Create<MenuItemModel>();
            newWindowCaptionItem.Header = Strings.T("New");
            newWindowCaptionItem.IsCaption = true;
            newWindowItemsBlock.ItemCollection.Add(newWindowCaptionItem);

            windowsMenuCollection.AddItemBlock(
                new SeparatorMenuItemBlock(singleWindowsItemsBlock.ItemCollection));
            windowsMenuCollection.AddItemBlock(singleWindowsItemsBlock);

            windowsMenuCollection.AddItemBlock(
                new SeparatorMenuItemBlock(openedWindowsItemsBlock.ItemCollection));
            windowsMenuCollection.AddItemBlock(
                new ExpanderMenuItemBlock(Strings.T("Existing"), openedWindowsItemsBlock.ItemCollection));

            windowsMenuCollection.AddItemBlock(
                new SeparatorMenuItemBlock(toolsItemsBlock.ItemCollection));
            windowsMenuCollection.AddItemBlock(settingsItemsBlock);

            windowsMenuCollection.AddItemBlock(
                new SeparatorMenuItemBlock(toolsItemsBlock.ItemCollection));
            windowsMenuCollection.AddItemBlock(toolsItemsBlock);

            var toolWindowsCaptionItem =
                AutoNotifyPropertyChangedProxyCreator.Instance.Create<MenuItemModel>();
            toolWindowsCaptionItem.Header = Strings.T("All Windows");
            toolWindowsCaptionItem.IsCaption = true;
            toolsItemsBlock.ItemCollection.Add(toolWindowsCaptionItem);

            CreateHardcodedItems();
            ScanForWindows();

            // Attached only after the scan has filled the blocks, so GetMenuItemByPresenterType
            // can find entries for windows created from now on.
            windowManager.PresenterCreated += OnWindowManagerPresenterCreated;
        }

        /// <summary>
        /// Collects entries from every non-dynamic loaded assembly, sorts each group by normalized
        /// header and appends the groups to their blocks at the end; root-button entries go
        /// straight into the root list instead. Assemblies loaded after construction are not seen.
        /// </summary>
        private void ScanForWindows()
        {
            var menuAwareBaseType = typeof(IMenuAware);
            var menuWindowAttributeType = typeof(MenuWindowAttribute);

            var assemblies = AppDomain.CurrentDomain.GetAssemblies();

            var singleWindows = new List<MenuItemModel>();
            var manyWindows = new List<MenuItemModel>();
            var settingsWindows = new List<MenuItemModel>();
            
            foreach (var assembly in assemblies)
            {
                if (assembly.IsDynamic)
                {
                    continue;
                }

                Type[] availableTypes;
                // If any type in the assembly fails to load, the whole assembly is skipped; the
                // loader exceptions are numbered and joined into one error log entry.
                try
                {
                    availableTypes = assembly.GetTypes();
                }
                catch (ReflectionTypeLoadException e)
                {
                    string message = "";
                    for (int i = 0; i < e.LoaderExceptions.Length; i++)
                        message += string.Format("[Loader Exception #{0}]:\n{1}\n---\n", i,
                            e.LoaderExceptions[i]);

                    logger.Error(e, "Error while loading assembly {0}:\n{1}", assembly.FullName, message);
                    continue;
                }

                foreach (var type in availableTypes)
                {
                    // AssemblyQualifiedName is null for generic type parameters, and the name is
                    // needed as the typeMenuData key; the window manager must also report the type
                    // available.
                    string typeName = type.AssemblyQualifiedName;
                    if (menuAwareBaseType.IsAssignableFrom(type) 
                        && typeName != null && windowManager.IsAvailable(type))
                    {
                        // With inherit false only attributes declared on the type itself count; a
                        // type with several attributes gets one menu entry per attribute.
                        foreach (var attribute in type.GetCustomAttributes(menuWindowAttributeType, false))
                        {
                            var menuAttribute = attribute as MenuWindowAttribute;
                            if(menuAttribute == null)
                                continue;

                            List<MenuWindowAttribute> windowAttributes;
                            if (!typeMenuData.TryGetValue(typeName, out windowAttributes))
                            {
                                windowAttributes = new List<MenuWindowAttribute>();
                                typeMenuData[typeName] = windowAttributes;
                            }
                            windowAttributes.Add(menuAttribute);

                            // For non-root entries the attribute's MenuName only decides which
                            // root menu gets created; the entry itself is placed in one of the
                            // Windows-menu blocks below.
                            if (!menuAttribute.IsRootButton)
                            {
                                CreateRootMenuIfNeeded(menuAttribute.MenuName,
                                    menuAttribute.MenuPosition);
                            }

                            var actionCommand = 
                                AutoNotifyPropertyChangedProxyCreator.Instance.Create<MenuItemModel>();
                            actionCommand.Header = 
                                Strings.TConst(menuAttribute.GroupCaption);
                            // Types that do not allow creation are singletons and get no Existing
                            // entry when their window opens.
                            actionCommand.IsSingleton = !menuAttribute.AllowCreation;
                            
                            if(menuAttribute.AutomationId != null)
                                actionCommand.AutomationId = menuAttribute.AutomationId;

                            // The command asks the window manager for the presenter with a
                            // FocusOnActivateOnce parameter and activates it; the hard cast throws
                            // InvalidCastException if the returned object is not an
                            // IActivatableView.
                            var presenterType = type;
                            actionCommand.Command = new ActionCommand(
                                () => (
                                    (IActivatableView)windowManager.Get(presenterType, new Dictionary<string, object>
                                    {
                                        { "FocusOnActivateOnce", null }
                                    })
                                ).ActivateView());
                            // This is what GetMenuItemByPresenterType matches against when a
                            // window of this type is created.
                            actionCommand.PresenterType = presenterType;

                            // Root button is checked first, then settings, so a settings attribute
                            // that also allows creation still lands among settings; remaining
                            // creatable types go to the New block as group members, the rest to
                            // the singleton block. Root buttons keep Position 0, so they go ahead
                            // of every root with a larger position.
                            if(menuAttribute.IsRootButton)
                                InsertRootMenuItem(actionCommand, menuAttribute.MenuName);
                            else if (menuAttribute.IsSettings)
                            {
                                settingsWindows.Add(actionCommand);
                            }
                            else if (menuAttribute.AllowCreation)
                            {
                                actionCommand.IsGroupMember = true;
                                manyWindows.Add(actionCommand);
                            }
                            else
                            {
                                singleWindows.Add(actionCommand);
                            }
                        }
                    }
                }
            }

            // Sorting after all assemblies are scanned makes the order independent of assembly
            // load order.
            manyWindows.Sort(CompareItems);
            singleWindows.Sort(CompareItems);
            settingsWindows.Sort(CompareItems);

            manyWindows.ForEach(newWindowItemsBlock.ItemCollection.Add);
            singleWindows.ForEach(singleWindowsItemsBlock.ItemCollection.Add);
            settingsWindows.ForEach(settingsItemsBlock.ItemCollection.Add);
        }

        /// <summary>
        /// Example: "_Orders" and "Alerts" normalize to "orders" and "alerts", so Alerts sorts
        /// first; with the underscore kept, "_orders" would sort first under ordinal comparison
        /// because '_' is below 'a'.
        /// </summary>
        private static int CompareItems(MenuItemModel a, MenuItemModel b)
        {
            return String.Compare(NormalizeItemHeader(a),
                NormalizeItemHeader(b), StringComparison.Ordinal);
        }

        /// <summary>
        /// Underscores mark WPF access keys, so they are removed before comparing.
        /// </summary>
        private static string NormalizeItemHeader(MenuItemModel item)
        {
            return item.Header.ToLowerInvariant().Replace("_", "");
        }

        public ObservableCollection<MenuItemModel> Menus => menus;

        /// <summary>
        /// Only the Windows menu gets an automation id; every other root gets null, which replaces
        /// the UnsetValue default.
        /// </summary>
        private string GetRootAutomationId(string menuName)
        {
            switch (menuName)
            {
                case "T(_Windows)":
                    return "WindowsMenuItem";
            }

            return null;
        }

        /// <summary>
        /// Keyed by the untranslated menu name, so the first attribute naming a menu fixes its
        /// position and later positions for that name are ignored. The Windows root is the only one
        /// whose Children are the shared collection built from the item blocks.
        /// </summary>
        private void CreateRootMenuIfNeeded(string menuName, double menuPosition)
        {
            MenuItemModel existingMenu;
            if(menuByName.TryGetValue(menuName, out existingMenu))
                return;

            var rootMenu =
                AutoNotifyPropertyChangedProxyCreator.Instance.Create<MenuItemModel>();
            rootMenu.Header = Strings.TConst(menuName);
            rootMenu.Position = menuPosition;
            rootMenu.AutomationId = GetRootAutomationId(menuName);

            if(menuName == "T(_Windows)")
                rootMenu.AttachCollection(windowsMenuCollection.Collection);

            InsertRootMenuItem(rootMenu, menuName);
        }

        /// <summary>
        /// Keeps menus ordered by Position: the item goes before the first root with a strictly
        /// larger position, so equal positions keep insertion order. Example: with positions [1, 2,
        /// 4], inserting 3 stops at index 2, giving [1, 2, 3, 4]; another 2 would also land at
        /// index 2, after the existing 2. An existing name entry is overwritten.
        /// </summary>
        private void InsertRootMenuItem(MenuItemModel menuItem, string name)
        {
            menuByName[name] = menuItem;
            for (var i = 0; i < menus.Count; i++)
            {
                if (menus[i].Position > menuItem.Position)
                {
                    menus.Insert(i, menuItem);
                    return;
                }
            }
            
            menus.Insert(menus.Count, menuItem);
        }

        private void OnWindowManagerPresenterCreated(IWindowManager windowManager, IManagedPresenter window)
        {
            var menuWindow = window as IMenuWindow;
            if(menuWindow == null)
                return;

            // Every IMenuWindow gets the disposing handler, even one that ends up with no entry;
            // RemoveWindow then finds nothing to remove.
            menuWindow.PresenterDisposing += OnMenuWindowPresenterDisposing;

            // Matches the exact runtime type, so a derived or proxy type finds no entry. Only the
            // singleton and New blocks are searched, so settings windows and root buttons never
            // get Existing entries.
            var item = GetMenuItemByPresenterType(window.GetType());

            if (item == null)
            {
                return;
            }
            if(item.IsSingleton)
            {
                return;
            }

            var dynamicItem = 
                AutoNotifyPropertyChangedProxyCreator.Instance.Create<MenuItemModel>();
            dynamicItem.Header = $"{window.WindowType}: {menuWindow.Caption}";
            dynamicItem.Window = window;
            dynamicItem.Command = new ActionCommand(menuWindow.ActivateView);

            // Keeps the entry's header in step with later caption changes.
            menuWindow.CaptionChanged += dynamicItem.WindowCaptionChanged;

            // Without an observer the entry is built but never shown.
            if(observer == null)
                return;

            // Computing the index inside the same callback as the insert means it is taken against
            // the collection state it is inserted into.
            observer.InvokeIfRequired(() =>
                {
                    var addMenuItemsIndex = GetOpenedWindowMenuIndex(dynamicItem);
                    openedWindowsItemsBlock.ItemCollection
                        .Insert(addMenuItemsIndex, dynamicItem);
                });
        }

        /// <summary>
        /// Returns the index of the last entry with the same WindowType, or the count when none
        /// matches. Example: with [A1, B1, A2], a new A3 gets index 2 and the list becomes [A1, B1,
        /// A3, A2]; a new C1 gets 3 and is appended. Each entry in the block needs a non-null
        /// Window here.
        /// </summary>
        private int GetOpenedWindowMenuIndex(MenuItemModel item)
        {
            int index = -1;
            for (int i = 0; i < openedWindowsItemsBlock.ItemCollection.Count; i++)
            {
                if (openedWindowsItemsBlock.ItemCollection[i].Window.WindowType == item.Window.WindowType)
                {
                    index = i;
                }
            }

            if (index == -1)
            {
                index = openedWindowsItemsBlock.ItemCollection.Count;
            }

            return index;
        }

        /// <summary>
        /// Unlike the created handler, a missing observer here throws InvalidOperationException
        /// instead of returning.
        /// </summary>
        private void OnMenuWindowPresenterDisposing(object obj)
        {
            var window = obj as IManagedPresenter;
            if (window == null)
            {
                return;
            }

            if (observer == null)
            {
                throw new InvalidOperationException("Observer can not be null");
            }
            observer.InvokeIfRequired(() => RemoveWindow(window));
        }

        /// <summary>
        /// Compares by reference and removes only the first match, in line with the one entry added
        /// per created window.
        /// </summary>
        private void RemoveWindow(IManagedPresenter window)
        {
            for (var i = 0; i < openedWindowsItemsBlock.ItemCollection.Count; i++)
            {
                if (openedWindowsItemsBlock.ItemCollection[i].Window == window)
                {
                    openedWindowsItemsBlock.ItemCollection.RemoveAt(i);
                    return;
                }
            }
        }

        /// <summary>
        /// Searches the singleton block first, then the New block; captions have no PresenterType
        /// and never match a non-null type.
        /// </summary>
        private MenuItemModel GetMenuItemByPresenterType(Type presenterType)
        {
            var singleItem = singleWindowsItemsBlock.ItemCollection
                .FirstOrDefault(item => item.PresenterType == presenterType);
            if (singleItem != null)
            {
                return singleItem;
            }
            return newWindowItemsBlock.ItemCollection
                .FirstOrDefault(item => item.PresenterType == presenterType) ?? null;
        }

        /// <summary>
        /// Builds the Session (position 1), Layouts (2) and Help (4) roots plus the Bring to Front,
        /// Minimize and Restore tools; a scanned root with MenuPosition 3 would land between
        /// Layouts and Help.
        /// </summary>
        private void CreateHardcodedItems()
        {
            var separator =
                AutoNotifyPropertyChangedProxyCreator.Instance
                    .Create<MenuItemModel>();
            separator.IsSeparator = true;

            var session = 
                AutoNotifyPropertyChangedProxyCreator.Instance
                    .Create<MenuItemModel>();
            session.Header = Strings.TConst("T(_Session)");
            session.Position = 1;

            var changeUserAction =
                AutoNotifyPropertyChangedProxyCreator.Instance
                    .Create<MenuItemModel>();
            changeUserAction.Header = Strings.T("Change User");
            // A can-execute delegate that always returns false, as on several items here, leaves
            // the entry disabled.
            changeUserAction.Command = new ActionCommand(null, () => false);
            session.Children.Add(changeUserAction);
            session.Children.Add(separator);

            var exitApplicationAction =
                AutoNotifyPropertyChangedProxyCreator.Instance
                    .Create<MenuItemModel>();
            exitApplicationAction.Header = Strings.T("Exit Program");
            exitApplicationAction.Command = new ActionCommand(() => { observer.Close(); });
            session.Children.Add(exitApplicationAction);

            // Registered under its translated header, while Layouts and Help below are keyed by
            // the untranslated name.
            InsertRootMenuItem(session, session.Header);

            var layout =
                AutoNotifyPropertyChangedProxyCreator.Instance
                    .Create<MenuItemModel>();
            layout.Header = Strings.TConst("T(_Layouts)");
            layout.Position = 2;

            var newLayoutAction = 
                AutoNotifyPropertyChangedProxyCreator.Instance
                    .Create<MenuItemModel>();
            newLayoutAction.Header = Strings.T("New Layout...");
            newLayoutAction.Command = new ActionCommand(null, () => false);
            layout.Children.Add(newLayoutAction);

            var exportLayoutAction = 
                AutoNotifyPropertyChangedProxyCreator.Instance
                    .Create<MenuItemModel>();
            exportLayoutAction.Header = Strings.T("_Export Layout...");
            exportLayoutAction.Command = new ActionCommand(
                () => ExportLayout(Strings.T("Export Layout")),
                () => true);
            layout.Children.Add(exportLayoutAction);

            var importLayoutAction = 
                AutoNotifyPropertyChangedProxyCreator.Instance
                    .Create<MenuItemModel>();
            importLayoutAction.Header = Strings.T("_Import Layout...");
            importLayoutAction.Command = new ActionCommand(
                () => ImportLayout(Strings.T("Import Layout")),
                () => true);
            layout.Children.Add(importLayoutAction);
            layout.Children.Add(separator);

            var defaultLayout =
                AutoNotifyPropertyChangedProxyCreator.Instance
                    .Create<MenuItemModel>();
            defaultLayout.Header = Strings.TConst("T(_Layouts)");
            defaultLayout.Position = 2;
            defaultLayout.Command = new ActionCommand(null, () => false);
            layout.Children.Add(defaultLayout);
            layout.Children.Add(separator);

            var deleteLayout =
                AutoNotifyPropertyChangedProxyCreator.Instance
                    .Create<MenuItemModel>();
            deleteLayout.Header = Strings.T("Delete Current Layout...");
            deleteLayout.Command = new ActionCommand(null, () => false);
            layout.Children.Add(deleteLayout);

            var shareLayout =
                AutoNotifyPropertyChangedProxyCreator.Instance
                    .Create<MenuItemModel>();
            shareLayout.Header = Strings.T("Share Layout...");
            shareLayout.Command = new ActionCommand(null, () => false);
            layout.Children.Add(shareLayout);

            InsertRootMenuItem(layout, "T(_Layouts)");

            var bringToFront =
                AutoNotifyPropertyChangedProxyCreator.Instance
                    .Create<MenuItemModel>();
            bringToFront.Header = Strings.T("Bring to _Front");
            bringToFront.IsGroupMember = true;
            // Enabled only when an observer was supplied.
            bringToFront.Command = 
                new ActionCommand(() => observer.OnBringToFront(), () => observer != null);
            toolsItemsBlock.ItemCollection.Add(bringToFront);

            var minimize =
                AutoNotifyPropertyChangedProxyCreator.Instance
                    .Create<MenuItemModel>();
            minimize.Header = Strings.T("_Minimize");
            minimize.IsGroupMember = true;
            minimize.Command = 
                new ActionCommand(() => observer.OnMinimizeAll(), () => observer != null);
            toolsItemsBlock.ItemCollection.Add(minimize);

            var restore =
                AutoNotifyPropertyChangedProxyCreator.Instance
                    .Create<MenuItemModel>();
            restore.Header = Strings.T("_Restore");
            restore.IsGroupMember = true;
            restore.Command = 
                new ActionCommand(() => observer.OnRestoreAll(), () => observer != null);
            toolsItemsBlock.ItemCollection.Add(restore);

            var help =
                AutoNotifyPropertyChangedProxyCreator.Instance
                    .Create<MenuItemModel>();
            help.Header = Strings.TConst("T(_Help)");
            help.Position = 4;

            var contents =
                AutoNotifyPropertyChangedProxyCreator.Instance
                    .Create<MenuItemModel>();
            contents.Header = Strings.T("Contents");
            contents.Command = new ActionCommand(null, () => false);
            help.Children.Add(contents);
            help.Children.Add(separator);

            var aboutBox =
                AutoNotifyPropertyChangedProxyCreator.Instance
                    .Create<MenuItemModel>();
            aboutBox.Header = Strings.T("About");
            aboutBox.Command = new ActionCommand(() => observer.ShowAboutBox());
            help.Children.Add(aboutBox);

            InsertRootMenuItem(help, "T(_Help)");
        }

        /// <summary>
        /// ShowDialog returns bool?, so anything other than true (cancelled or closed) stops before
        /// the layout is exported to the chosen path.
        /// </summary>
        private void ExportLayout(string dialogTitle)
        {
            var saveDlg = new Microsoft.Win32.SaveFileDialog
            {
                FileName = "Layout",
                DefaultExt = ".alt",
                Filter = "Jalvivex Layouts (*.alt)|*.alt",
                Title = dialogTitle
            };

            // Show save file dialog box
            if(saveDlg.ShowDialog() != true)
                return;

            layoutManager.ExportLayout(saveDlg.FileName);
        }

        /// <summary>
        /// Imports by restarting: once the file validates, an AfterShutdown handler that starts
        /// this executable again with the layout argument is registered, and only then is the
        /// application asked to exit, so the handler is in place before shutdown runs.
        /// </summary>
        private void ImportLayout(string dialogTitle)
        {
            var openDlg = new Microsoft.Win32.OpenFileDialog
            {
                DefaultExt = ".alt",
                Filter = Strings.T("{0} Layouts (*{1})|*{2}", "Jalvivex", ".alt", ".alt"),
                FilterIndex = 0,
                CheckFileExists = true,
                Multiselect = false,
                Title = dialogTitle
            };

            // Show open file dialog box
            if(openDlg.ShowDialog() != true)
                return;

            var layoutFilename = openDlg.FileName;

            // Null means the file is usable; any other value is error text that is shown and ends
            // the import.
            string error = layoutManager.ValidateLayout(layoutFilename);
            if (error != null)
            {
                WpfMessageBox.Show(ThreadPresenterService.GetCurrentThreadPresenter(),
                    Strings.T("Can't load layout: {0}", error),
                    Strings.T("Import Layout"),
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Error,
                    MessageBoxDefaultButton.Button1);
                return;
            }

            // The quotes wrap the whole argument, so a path such as C:\My Layouts\a.alt still
            // arrives as the single argument --layout=C:\My Layouts\a.alt.
            ProgramManager.AfterShutdown += 
                (s, e) => Process.Start(Environment.ProcessPath,
                    "\"--layout=" + layoutFilename + "\"");
            closeMinimizeManager.ExitApplication(true);
        }

        /// <summary>
        /// Detaches from PresenterCreated so the window manager no longer calls into this model,
        /// then disposes the collection manager.
        /// </summary>
        public void Dispose()
        {
            windowManager.PresenterCreated -= OnWindowManagerPresenterCreated;
            windowsMenuCollection.Dispose();
        }
    }
}
