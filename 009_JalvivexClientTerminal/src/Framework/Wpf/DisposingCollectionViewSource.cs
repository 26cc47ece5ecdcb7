/*
 * A CollectionViewSource that, when disposed, disposes its current View if that view implements
 * IDisposable. Nothing happens while CollectionViewType is null or when the view cannot be
 * disposed.
 */
#region

using System;
using System.Diagnostics.CodeAnalysis;
using System.Windows.Data;

#endregion

namespace Jalvivex.ClientTerminal.Framework.Wpf {
    public class DisposingCollectionViewSource : CollectionViewSource, IDisposable {
        #region IDisposable Members

        [SuppressMessage("Microsoft.Design", "CA1063:ImplementIDisposableCorrectly")]
        public void Dispose() {
            if (CollectionViewType == null) { // Binding creates collection view default instance sometimes
                return;
            }
            var disposable = View as IDisposable;
            if (disposable == null) {
                return;
            }
            disposable.Dispose();
        }

        #endregion
    }
}
