/*
 * UI-side positions calls built on IFilterableUI. Only SetTickerSelectionImpl, which takes a
 * segment id and a ticker, carries IsAsync; the insert and both remove methods, which take
 * PositionRow, do not.
 */
using System;
using Jalvivex.ClientTerminal.Framework.Filter;
using Jalvivex.ClientTerminal.Framework.Threading.Resolution;
using Jalvivex.ClientTerminal.Part.CommonRowControl.Model;
using Jalvivex.ClientTerminal.Framework.Threading.Dispatcher;

namespace Jalvivex.ClientTerminal.Part.PositionsControl
{
    public interface IPositionsControlWpfViewModelUI : IFilterableUI
    {
        [IsAsync]
        void SetTickerSelectionImpl(Guid segmentId, string ticker);

        void InsertPosition(PositionRow row);

        void RemovePosition(PositionRow row);

        void RemovePositionAt(int index, PositionRow row);
    }
}
