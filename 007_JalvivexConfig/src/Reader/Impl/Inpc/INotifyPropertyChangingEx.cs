/*
 * Adds a PropertyChangingEx event, with its own handler delegate and PropertyChangingExEventArgs,
 * on top of INotifyPropertyChanged.
 */
using System.ComponentModel;

namespace Jalvivex.Config.Reader.Impl.Inpc
{
	public delegate void PropertyChangingExEventHandler(object sender, PropertyChangingExEventArgs e);
	public interface INotifyPropertyChangingEx: INotifyPropertyChanged
	{
		event PropertyChangingExEventHandler PropertyChangingEx;
	}
}
