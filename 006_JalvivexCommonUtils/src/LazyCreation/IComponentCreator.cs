/*
 * One read-only Component; out variance allows derived-to-base conversion.
 */
namespace Jalvivex.Common.Utils.LazyCreation
{
	public interface IComponentCreator<out TComponent>
	{
		TComponent Component { get; }
	}
}
