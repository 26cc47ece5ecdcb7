/*
 * Wraps the executions collection in a buffering, sortable view base, passing it a fixed interval
 * of 1000 milliseconds.
 */
using System;
using System.Collections.ObjectModel;
using Jalvivex.ClientTerminal.Framework.Wpf;

namespace Jalvivex.ClientTerminal.Part.ExecutionsControl
{
    public class ExecutionsCollectionView : BufferingSortableCollectionViewBase<ExecutionRow>
    {
        public ExecutionsCollectionView(ObservableCollection<ExecutionRow> list)
            : base(list, TimeSpan.FromMilliseconds(1000))
        {
            
        }        
    }
}
