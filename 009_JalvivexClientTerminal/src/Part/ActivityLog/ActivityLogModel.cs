/*
 * Holds the activity log's messages in an observable collection. The constructor creates it empty,
 * its setter is private, and property change notification comes from the interceptor.
 */
namespace Jalvivex.ClientTerminal.Part.ActivityLog
{
    using System.Collections.ObjectModel;

    using Jalvivex.ClientApi.ActivityLogger;
    using Jalvivex.ClientTerminal.Framework.AutoNotify;

    using Castle.Core;

    [Interceptor(typeof(AutoNotifyPropertyChangedInterceptor))]
    public abstract class ActivityLogModel : AutoNotifyBaseClass
    {
        public ObservableCollection<ActivityLogMessage> LogMessages { get; private set; }

        protected ActivityLogModel()
        {
            this.LogMessages = new ObservableCollection<ActivityLogMessage>();
        }
    }
}
