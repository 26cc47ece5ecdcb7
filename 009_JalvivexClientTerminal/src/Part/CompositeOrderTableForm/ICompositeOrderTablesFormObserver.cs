namespace Jalvivex.ClientTerminal.Part.CompositeOrderTableForm
{
    /// <summary>
    /// <see cref="CompositeOrderTablesFormObserver"/>
    /// </summary>
    public interface ICompositeOrderTablesFormObserver
    {
        /// <summary>
        /// The view is about to be shown to the user. Any non-blocking initialization which does not use
        /// View Model Chain is welcome.
        /// </summary>
        void HandleLoaded();

        /// <summary>
        /// Brings this form's view to the front.
        /// </summary>
        void ActivateView();
    }
}
