/*
 * Stored login values: last login, host, port kept as a string, and a simulation flag.
 */
namespace Jalvivex.ClientTerminal.Part.LoginForm
{
    public interface ILoginSettings
    {
        string LastLogin { get; set; }
        string Host { get; set; }
        string Port { get; set;}
        bool Simulation { get; set; }
    }
}
