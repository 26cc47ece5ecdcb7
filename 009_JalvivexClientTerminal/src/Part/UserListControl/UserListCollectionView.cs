/*
 * Wraps an observable collection of user list rows in a sortable view base, handing it a
 * one-second interval and eleven property names, from ExecutionServer to IsBlocked.
 */
using System;
using System.Collections.ObjectModel;
using Jalvivex.ClientTerminal.Framework.Wpf;

namespace Jalvivex.ClientTerminal.Part.UserListControl {
	public class UserListCollectionView : BufferingSortableCollectionViewBase<UserListRow> {
		/// <summary>
		/// These names are plain strings, so the compiler does not check them against UserListRow.
		/// </summary>
		public UserListCollectionView(ObservableCollection<UserListRow> list)
			: base(
			       list,
			       TimeSpan.FromMilliseconds( 1000 ),
			       "ExecutionServer",
			       "NativeAccountId",
			       "IsOutOfLimitsWithOpenPositions",
			       "IsRiskRatioLessThanOne",
			       "Balance",
			       "Realized",
			       "Unrealized",
			       "Net",
			       "UsedBuyingPower",
			       "IsStatements",
			       "IsBlocked") { }
	}
}
