/*
 * Empty watch list form model whose property changes are raised automatically by an interceptor.
 */
using Jalvivex.ClientTerminal.Framework.AutoNotify;
using Castle.Core;

namespace Jalvivex.ClientTerminal.Part.WatchListForm {
    [Interceptor(typeof(AutoNotifyPropertyChangedInterceptor))]
    public abstract class WatchListFormModel : AutoNotifyBaseClass {
    }
}
