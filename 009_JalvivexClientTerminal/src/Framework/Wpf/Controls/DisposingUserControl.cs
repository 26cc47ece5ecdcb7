/*
 * Collects disposables in the public Disposables list and disposes each, in insertion order, on
 * the first Dispose call; later calls return at once.
 */
using System;
using System.Collections.Generic;
using System.Windows.Controls;

namespace Jalvivex.ClientTerminal.Framework.Wpf.Controls
{
	public class DisposingUserControl : UserControl, IDisposable
	{
		public List<IDisposable> Disposables { get { return disposables; }}

		public virtual void Dispose()
		{
			if(isDisposed)
				return;
			isDisposed = true;
			foreach (var disposable in Disposables)
				disposable.Dispose();
		}

		readonly List<IDisposable> disposables = new List<IDisposable>();
		bool isDisposed;
	}
}
