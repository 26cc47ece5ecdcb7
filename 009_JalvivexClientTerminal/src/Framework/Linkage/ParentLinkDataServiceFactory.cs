/*
 * Builds ParentLinkDataService instances over the one IDataService given at construction and
 * disposes them in Destroy. Both methods are virtual, so a subclass can replace creation or
 * teardown.
 */
using Jalvivex.ClientApi.Data;
using Jalvivex.ClientTerminal.Framework.Linkage.Data;


namespace Jalvivex.ClientTerminal.Framework.Linkage
{
	public class ParentLinkDataServiceFactory : IParentLinkDataServiceFactory
	{
		private readonly IDataService dataService;

		public ParentLinkDataServiceFactory(IDataService dataService)
		{
			this.dataService = dataService;
		}

		public virtual IParentLinkDataService Create()
		{
			return new ParentLinkDataService(dataService);
		}

		public virtual void Destroy(IParentLinkDataService parentDataService)
		{
			parentDataService.Dispose();
		}
	}
}
