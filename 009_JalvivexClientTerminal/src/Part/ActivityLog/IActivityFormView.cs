/*
 * Activity log window view: it applies ActivityLogSettings, attaches an observer with a model and
 * detaches; its observer exposes HandleViewLoaded.
 */
using System.Windows.Forms;
using Jalvivex.ClientTerminal.Framework.Manager.Views;

namespace Jalvivex.ClientTerminal.Part.ActivityLog {
    public interface IActivityFormView : IWindowView {
        void ApplySettings(ActivityLogSettings settings);
        void Attach(IActivityLogObserver activityLogObserver, ActivityLogModel activityLogModel);
        void Detach();
    }

    public interface IActivityLogObserver {
        void HandleViewLoaded();
    }
}
