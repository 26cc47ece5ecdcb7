using System;
using System.ComponentModel;
using System.Reactive.Linq;

using Jalvivex.ClientTerminal.Framework.AutoNotify;
using Jalvivex.ClientTerminal.Framework.Wpf;
using Jalvivex.Common.Utils;

using NCalc;

using NLog;

namespace Jalvivex.ClientTerminal.Framework.Filter
{
    /// <summary>
    /// View model, that throttles filter setting.
    /// </summary>
    /// <typeparam name="U">Type of row inside collection.</typeparam>
    public abstract class ThrottlingFilterableControlViewModel<U> : AutoNotifyBaseClass, IDisposable where U : INotifyPropertyChanged
    {
        private static readonly Logger logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Set the filter to be applied.
        /// </summary>
        /// <param name="filter">filter text</param>
        public void SetFilter(string filter)
        {
            // Raised with a null sender; the Rx subscription below turns bursts of calls into one
            // OnFilterRequired call.
            filterRequired.Raise(null, new FilterChangedEventArgs(filter));
        }

        private EventHandler<FilterChangedEventArgs> filterRequired;

        /// <summary>
        /// Invoked when the filter is being set to method, view or vm.
        /// </summary>
        protected abstract void OnFilterRequired(FilterChangedEventArgs e);

        /// <summary>
        /// Sets list of parameters for an expression. Expressions are in <see cref="NCalc"/> format.
        /// Supposed to be implemented in every view model, that derives from <see cref="ThrottlingFilterableControlViewModel{U}"/>.
        /// </summary>
        /// <param name="expression">filter expression</param>
        /// <param name="row">current row of the data set to be filtered</param>
        protected abstract void SetExpressionParameters(Expression expression, U row);

        private readonly IDisposable control;
        /// <summary>
        /// Milliseconds of quiet input required before a filter is applied; typing "abc" within 500
        /// ms applies only "abc".
        /// </summary>
        private const int ThrottlingInterval = 500;

        /// <summary>
        /// Constructor to <see cref="ThrottlingFilterableControlViewModel{U}"/> base object.
        /// </summary>
        protected ThrottlingFilterableControlViewModel()
        {
            // Subscribing adds to the private event, so SetFilter raises nothing to handlers until
            // this wiring exists; it is set up in the constructor for that reason.
            IObservable<System.Reactive.EventPattern<FilterChangedEventArgs>> filterChangedObservable =
                Observable.FromEventPattern<EventHandler<FilterChangedEventArgs>, FilterChangedEventArgs>
                (
                    handler => filterRequired += handler,
                    handler => filterRequired -= handler
                );

            // Throttle emits on a timer thread, so OnFilterRequired implementations must marshal
            // to the UI thread themselves before touching the view.
            control = filterChangedObservable
                .Throttle(TimeSpan.FromMilliseconds(ThrottlingInterval))
                .Subscribe
                (
                    args => OnFilterRequired(args.EventArgs)
                );
        }

        /// <summary>
        /// Sets the filter for the bound collection.
        /// </summary>
        /// <param name="filter">filter text</param>
        /// <param name="collectionView">bound collection</param>
        protected void SetFilter(string filter, BufferingSortableCollectionViewBase<U> collectionView)
        {
            // Null or empty text removes the filter entirely rather than building an expression.
            if (string.IsNullOrEmpty(filter))
                collectionView.Filter = null;
            else
            {
                // One Expression is parsed per filter text and reused for every row, with
                // parameters reset before each evaluation.
                Expression expression = new Expression(filter);

                collectionView.Filter = (obj) =>
                    {
                        U t = (U)obj;
                        SetExpressionParameters(expression, t);

                        try
                        {
                            // Rows whose evaluation throws, such as a syntax error or a
                            // non-boolean result, stay visible instead of being hidden.
                            return (bool)expression.Evaluate();
                        }
                        catch (Exception ex)
                        {
                            if (logger.IsTraceEnabled)
                                logger.Error(ex, @"error on filter={0}", filter);
                            return true;
                        }
                    };
            }

            // Refresh is always called so the view re-evaluates rows after the filter changes or
            // is cleared.
            collectionView.Refresh();
        }

        /// <summary>
        /// Disposing detaches the throttled subscription; SetFilter calls made afterwards reach no
        /// handler.
        /// </summary>
        public virtual void Dispose()
        {
            control.Dispose();
        }
    }
}
