/*
 * Hosts a list of Visual objects inside a FrameworkElement so WPF can lay them out, render them
 * and hit-test them. Callers edit Children. The helper built in the constructor is given the
 * collection and the add and remove handlers, which register each visual as both a visual and a
 * logical child. VisualChildrenCount and GetVisualChild report that same collection to the layout
 * system.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Media;
using Jalvivex.ClientTerminal.Framework.Settings.Utils;

namespace Jalvivex.ClientTerminal.Part.DynamicLevel2Control
{
   public class DrawingVisualsContainer : FrameworkElement
   {
      public DrawingVisualsContainer()
      {
         observer = new DelegateCollectionSubscriptionHelper<Visual>(visuals, visuals,
                                                                     OnVisualAdded, OnVisualRemoved, null, false);
      }

      public IList<Visual> Children
      {
         get
         {
            return visuals;
         }
      }

      protected override int VisualChildrenCount
      {
         get
         {
            return visuals.Count;
         }
      }

      protected override Visual GetVisualChild(int index)
      {
         return visuals[index];
      }

      private void OnVisualAdded(Visual visual, int index)
      {
         AddVisualChild(visual);
         AddLogicalChild(visual);
      }

      private void OnVisualRemoved(Visual visual, int oldindex)
      {
         RemoveVisualChild(visual);
         RemoveLogicalChild(visual);
      }

      private readonly DelegateCollectionSubscriptionHelper<Visual> observer;
      private readonly ObservableCollection<Visual> visuals = new ObservableCollection<Visual>();
   }
}
