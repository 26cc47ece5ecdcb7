/*
 * Lists the operations that keep the watch list's row model in step with the item list in its
 * settings: reacting to list changes, inserting, removing and moving rows by index, reloading,
 * unsubscribing and deleting rows.
 */
using System.Collections.Generic;
using System.ComponentModel;
using Jalvivex.ClientTerminal.Framework.Settings.Collection;
using Jalvivex.ClientTerminal.Part.CommonRowControl.Model;
using Jalvivex.Common.Transport.Tcp.Messages.Data;

namespace Jalvivex.ClientTerminal.Part.WatchListControl
{
    public interface IWatchListControlViewModelUI
    {
        /// <summary>
        /// Its parameters match ListChangedEventHandler, so it can be attached directly to a
        /// settings list's ListChanged event.
        /// </summary>
        void OnListInSettingsChanged(object sender, ListChangedEventArgs e);
        void UnsubscribeRows();
        void DeleteAllRows();
        void ReloadModelFromSettings();
        void AddOrHighlightExisting(string ticker);
        void InsertTickerIntoModel(int index, string ticker);
        void RemoveRowFromModelAt(int index);
        void MoveRow(int oldIndex, int newIndex);
        void DeleteRowsFromSettings(List<Level1Row> rows);
    }
}
