/*
 * Start and stop controls for an activity log writer's lifecycle.
 */
namespace Jalvivex.ClientApi.ActivityLogger
{
    public interface IActivityLogWriterControl
    {
        void Start();
        void Stop();
    }
}
