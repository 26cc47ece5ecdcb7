/*
 * A writable login and password pair, reused by ITwoStepsAuthCredentialsReader.
 */
namespace Jalvivex.Config.Reader.Properties
{
    public interface ICredentialsProperties
    {
        string Login { get; set; }
        string Password { get; set; }
    }
}
