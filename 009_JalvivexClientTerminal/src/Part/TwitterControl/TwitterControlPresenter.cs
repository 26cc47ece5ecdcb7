/*
 * Connects a TwitterControlView to the news service. The constructor hands the service to the view
 * model, whose SetUp accepts it only once. Ticker reads from the view model and forwards changes
 * to it, and view destruction disposes the view.
 */
using Jalvivex.ClientApi.Data;
using Jalvivex.ClientTerminal.Framework.Manager;

namespace Jalvivex.ClientTerminal.Part.TwitterControl
{
    public class TwitterControlPresenter : IDisposablePresenter
	{
		private readonly TwitterControlView view;

		public TwitterControlPresenter(TwitterControlView view, INewsService newsService)
		{
			this.view = view;
			view.ViewModel.SetUp(newsService);
		}

		public string Ticker
		{
			get
			{
				return view.ViewModel.Ticker;
			}
			set
			{
				view.ViewModel.SetTicker(value);
			}
		}

		public void HandleViewDestroyed()
		{
			this.view.Dispose();
		}
	}
}
