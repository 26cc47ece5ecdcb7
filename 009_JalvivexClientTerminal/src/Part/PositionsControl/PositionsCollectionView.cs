/*
 * Buffered, sortable view over the position rows that refreshes at most once per second and hands
 * the PosSide property name to the shared base.
 */
using System;
using System.Collections.ObjectModel;
using Jalvivex.ClientTerminal.Framework.Wpf;
using Jalvivex.ClientTerminal.Part.CommonRowControl.Model;
using Jalvivex.Common.Transport.Tcp.Messages.Data;
using Jalvivex.Common.Utils;

namespace Jalvivex.ClientTerminal.Part.PositionsControl
{
    public class PositionsCollectionView : BufferingSortableCollectionViewBase<PositionRow>
    {
        /// <summary>
        /// The interval and property list are fixed here, so every positions grid built with this
        /// view uses the same settings.
        /// </summary>
        public PositionsCollectionView(ObservableCollection<PositionRow> list)
            : base(list, TimeSpan.FromMilliseconds(1000), new[] { Property.NameOf<PositionRow, PositionSide>(m => m.PosSide) })
        {
        }
    }
}
