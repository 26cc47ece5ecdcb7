/*
 * Declares an interface with no members; any type can implement it.
 */
namespace Jalvivex.Common.Utils.HttpUtils
{
	public interface IJsonSerializer
	{
	}
}
