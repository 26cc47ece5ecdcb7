/*
 * View model holding the clock model; Attach replaces the model and raises a change notification
 * so that bindings re-read Model.
 */
using Jalvivex.ClientTerminal.Framework.AutoNotify;
using Castle.Core;

namespace Jalvivex.ClientTerminal.Part.Clock
{
    [Interceptor(typeof(AutoNotifyPropertyChangedInterceptor))]
    public abstract class ClockViewModel : AutoNotifyBaseClass
    {
        public virtual ClockModel Model { get; private set; }

        public void Attach(ClockModel model)
        {
            Model = model;
            RaisePropertyChanged(() => Model);
        }
    }
}
