/*
 * Checks whether an untyped parameter value meets a constraint and returns true or false.
 */
namespace Jalvivex.ClientApi.Data.NewHistory.Indicators.Metadata
{
    public interface IParameterConstraint
    {
        bool CheckValue(object value);
    }
}
