/*
 * Wraps the order rows in a sortable, buffered view, handing the base class the source list, a
 * 1000 ms interval and the Status and UpdateTime property names built by Property.NameOf.
 */
using System;
using System.Collections.ObjectModel;
using Jalvivex.ClientApi.Exec;
using Jalvivex.ClientTerminal.Framework.Wpf;
using Jalvivex.Common.Transport.Tcp.Messages.Data;
using Jalvivex.Common.Utils;

namespace Jalvivex.ClientTerminal.Part.OrderTableControl
{
	public class OrdersCollectionView : BufferingSortableCollectionViewBase<OrdersRow>
	{
		public OrdersCollectionView(ObservableCollection<OrdersRow> list)
			: base(list, TimeSpan.FromMilliseconds(1000.0), 
						Property.NameOf<OrdersRow, OrderStatus>(m => m.Status),
						Property.NameOf<OrdersRow, DateTime>(m => m.UpdateTime))
		{
		}
	}
}
