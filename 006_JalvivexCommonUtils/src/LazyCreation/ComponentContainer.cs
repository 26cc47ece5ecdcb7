/*
 * Satisfies IComponentCreator by handing back the instance passed in, so nothing is created later.
 */
namespace Jalvivex.Common.Utils.LazyCreation
{
	public class ComponentContainer<TComponent> : IComponentCreator<TComponent>
	{
		private readonly TComponent component;

	    public ComponentContainer(TComponent component)
	    {
	        this.component = component;
	    }

		public TComponent Component => component;
	}
}
