/*
 * A login and password reader extended with a writable Code and SecondFactorId for a second
 * authentication step, with change notification.
 */
using Jalvivex.Config.Reader.Impl.Inpc;
using Jalvivex.Config.Reader.Properties;

// ReSharper disable once CheckNamespace
namespace Jalvivex.Config.Reader
{
    public interface ITwoStepsAuthCredentialsReader : ICredentialsReader, ICredentialsProperties, INotifyPropertyChangingEx
    {
        string Code { get; set; }
        string SecondFactorId { get; set; }
    }
}
