/*
 * A sortable collection view over rule rows, buffered with a one-second interval. It groups rows
 * by IsExistingInStorage and keeps that grouping as the first sort key, so the descending order
 * puts stored rules (true) before the row being created.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows.Data;
using Jalvivex.ClientTerminal.Framework.Wpf;

namespace Jalvivex.ClientTerminal.Part.Alerts.View.Rules
{
    public class AlertRulesCollectionView : BufferingSortableCollectionViewBase<AlertRuleRow>
    {
        private static readonly SortDescription GroupSorting = new SortDescription("IsExistingInStorage", ListSortDirection.Descending);
        private const string GroupingColumnName = "IsExistingInStorage";
        
        public AlertRulesCollectionView(ObservableCollection<AlertRuleRow> list) : base(list, TimeSpan.FromSeconds(1))
        {
            GroupDescriptions.Add(new PropertyGroupDescription(GroupingColumnName));
        }

        public override SortDescriptionCollection SortDescriptions
        {
            get
            {
                var sortDescriptions = base.SortDescriptions;
                // Reading the property changes the base collection, putting the group sort at
                // index 0 whenever it is missing. User sorts then apply only within each group.
                if (sortDescriptions.Count == 0 || !sortDescriptions.Contains(GroupSorting))
                    sortDescriptions.Insert(0, GroupSorting);
                return sortDescriptions;
            }
        }
    }
}
