/*
 * Constructing the service creates one JScriptConverter on a thread-pool task and discards it,
 * without waiting for the task.
 */
namespace Jalvivex.ClientTerminal.Framework.Wpf.Converters
{
    using System.Threading.Tasks;

    public class JScriptConverterCachingService
    {
        public JScriptConverterCachingService()
        {
            Task.Factory.StartNew(() =>
            {
                new JScriptConverter();
            });
        }
    }
}
