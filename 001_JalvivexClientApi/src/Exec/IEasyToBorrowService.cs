/*
 * Looks up a ticker's nullable borrow state for a trader and segment, and raises
 * EasyToBorrowChanged.
 */
using System;
using Jalvivex.Common.Transport.Tcp.Messages.Data;

namespace Jalvivex.ClientApi.Exec
{
    public interface IEasyToBorrowService
    {
        BorrowState? FindBorrowState(string ticker, string traderId, Guid segmentId);
        event EventHandler EasyToBorrowChanged;
    }
}
