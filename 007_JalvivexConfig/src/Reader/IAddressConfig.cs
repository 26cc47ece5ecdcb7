using Jalvivex.Config.Reader.Impl.Inpc;
using Jalvivex.Config.Reader.Properties;

namespace Jalvivex.Config.Reader
{
	/// <summary>
	/// An address to connect to, with change notification.
	/// </summary>
	public interface IAddressConfig : IAddressProperties, INotifyPropertyChangingEx
	{
	}

	/// <summary>
	/// A feed address with its byte order, with change notification.
	/// </summary>
	public interface IDataFeedAddressConfig : IAddressConfig, IDataFeedAddressProperties
	{
	}
}
