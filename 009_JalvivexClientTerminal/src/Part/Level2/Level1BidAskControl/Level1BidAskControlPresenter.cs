/*
 * Presenter for the level-one bid/ask control. It keeps the view it was built with and reaches
 * everything through that view's ViewModel: it pushes in the Level1Row to show, forwards settings,
 * and disposes the view model once the view is destroyed.
 */
using Jalvivex.ClientTerminal.Framework.Manager;
using Jalvivex.ClientTerminal.Framework.Settings.Applier;
using Jalvivex.ClientTerminal.Part.CommonRowControl.Model;
using Jalvivex.ClientTerminal.Part.Level2Control;

namespace Jalvivex.ClientTerminal.Part.Level2.Level1BidAskControl
{
    public class Level1BidAskControlPresenter : IDisposablePresenter
    {
        private readonly Level1BidAskControlView view;

        public Level1BidAskControlPresenter(Level1BidAskControlView view)
        {
            this.view = view;
        }

        public void SetModel(Level1Row model)
        {
            view.ViewModel.Model = model;
        }

        public void ApplySettings(ILevel2ControlSettings level2Settings)
        {
            // The cast needs the concrete Level2ControlSettings. Passing any other
            // ILevel2ControlSettings implementation throws InvalidCastException here.
            view.ViewModel.ApplySettings((Level2ControlSettings)level2Settings);
        }

        public void HandleViewDestroyed()
        {
            // After this call the view model is disposed, so SetModel or ApplySettings should not
            // follow it.
            view.ViewModel.Dispose();
        }
    }
}
