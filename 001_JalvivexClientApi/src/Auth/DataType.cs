/*
 * Enumerates the data kinds Level1, Level2, Chart and Symbols as distinct values.
 */
namespace Jalvivex.ClientApi.Auth
{
    public enum DataType
    {
        Level1,
        Level2,
        Chart,
        Symbols
    }
}
