using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Windows.Threading;

namespace Jalvivex.ClientTerminal.Framework.BindingHelpers
{
    /// <summary>
    /// Shares the items of an ObservableCollection changed on any thread and re-raises its
    /// CollectionChanged on the dispatcher thread, waiting for the handlers, so WPF views bound to
    /// the proxy stay in step with the source.
    /// </summary>
    public class WpfThreadSafeCollectionProxy<T> : Collection<T>, INotifyCollectionChanged
    {
        private readonly Dispatcher dispatcher;

        public WpfThreadSafeCollectionProxy(Dispatcher dispatcher, ObservableCollection<T> source)
            : base(source)
        {
            this.dispatcher = dispatcher;
            source.CollectionChanged += this.OnSourceCollectionChanged;
        }

        public event NotifyCollectionChangedEventHandler CollectionChanged;

        private void OnSourceCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (this.dispatcher.CheckAccess())
                this.CollectionChanged?.Invoke(this, e);
            else if (this.dispatcher.Thread.IsAlive)
                this.dispatcher.Invoke(() => this.CollectionChanged?.Invoke(this, e));
        }
    }
}
