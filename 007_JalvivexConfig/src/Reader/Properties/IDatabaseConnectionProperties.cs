/*
 * Holds a single writable database connection string setting.
 */
namespace Jalvivex.Config.Reader.Properties
{
    public interface IDatabaseConnectionProperties
    {
        string ConnectionString { get; set; }
    }
}
