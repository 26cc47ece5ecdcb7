/*
 * Read-only ticker list item that reports property changes. It implements both generic and
 * non-generic IComparable, so both typed and object-based sorting can order it.
 */
using Jalvivex.Config.Enums;
using System;
using System.ComponentModel;

namespace Jalvivex.ClientTerminal.Part.TickerPanel {
  public interface ITickerItemViewModel : INotifyPropertyChanged, IComparable<ITickerItemViewModel>, IComparable {
    string Text { get; }
    string Description { get; }
    string Ticker { get; }
    MajorMarkets Market { get; }
    bool IsEnabled { get; }
  }
}
