using Jalvivex.Config.Reader.Impl.Inpc;
using Jalvivex.Config.Reader.Properties;

// ReSharper disable once CheckNamespace
namespace Jalvivex.Config.Reader
{
	/// <summary>
	/// A listening server's settings, with change notification.
	/// </summary>
	public interface IServerSettingsReader : IServerProperties, INotifyPropertyChangingEx
	{
	}

	/// <summary>
	/// Login and password credentials, with change notification.
	/// </summary>
	public interface ICredentialsReader : ICredentialsProperties, INotifyPropertyChangingEx
	{
	}
}
