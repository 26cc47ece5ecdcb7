/*
 * Names the two kinds of multiplexed servers, execution and data.
 */
namespace Jalvivex.ClientApi.Auth
{
    public enum MultiplexorTypes
    {
        Execution,
        Data
    }
}
