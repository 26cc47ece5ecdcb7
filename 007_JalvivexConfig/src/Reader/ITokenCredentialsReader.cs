/*
 * A read-only JWT token source that also raises PropertyChangingEx and PropertyChanged
 * notifications.
 */
using Jalvivex.Config.Reader.Impl.Inpc;
using Jalvivex.Config.Reader.Properties;

// ReSharper disable once CheckNamespace
namespace Jalvivex.Config.Reader
{
	public interface ITokenCredentialsReader : INotifyPropertyChangingEx
	{
		string JwtToken { get; }
	}
}
