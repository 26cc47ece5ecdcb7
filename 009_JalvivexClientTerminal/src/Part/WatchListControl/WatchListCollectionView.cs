/*
 * Derives a watch-list view over an observable collection of rows, passing that collection and a
 * fixed 100 ms interval to its base view.
 */
using System;
using System.Collections.ObjectModel;
using Jalvivex.ClientTerminal.Framework.Wpf;
using Jalvivex.ClientTerminal.Part.CommonRowControl.Model;

namespace Jalvivex.ClientTerminal.Part.WatchListControl
{
    public class WatchListCollectionView : BufferingSortableCollectionViewBase<Level1Row>
    {
        #region CONSTRUCTOR

        /// <summary>
        /// The caller's collection is handed to the base as is, so the rows this view shows are the
        /// ones the caller adds to and removes from that collection.
        /// </summary>
        public WatchListCollectionView(ObservableCollection<Level1Row> list)
            : base(list, TimeSpan.FromMilliseconds(100))
        {
            
        }

        #endregion
    }
}
