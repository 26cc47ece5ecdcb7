namespace Jalvivex.Common.Transport.Bus
{
	internal class BusHandler<TMessage>
	{
		private readonly BusSuperHandler<TMessage> owner;
		private readonly BusMessageHandlerEx<TMessage> compiled;

		/// <summary>
		/// The handler subscribes to the owner's event on construction. It stays attached until
		/// Deregister is called.
		/// </summary>
		private BusHandler(BusMessageHandlerEx<TMessage> handler, BusSuperHandler<TMessage> owner)
		{
			this.owner = owner;
			compiled = handler;
			owner.AllHandlers += compiled;
		}

		public void Deregister()
		{
			owner.AllHandlers -= compiled;
		}
	}
}
