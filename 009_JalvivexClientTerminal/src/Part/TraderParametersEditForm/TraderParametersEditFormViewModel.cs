/*
 * View model for the edit form window, whose only state is a caption; the presenter sets it from
 * the trader id and market.
 */
namespace Jalvivex.ClientTerminal.Part.TraderParametersEditForm
{
    using ClientTerminal.Framework.AutoNotify;
    using Castle.Core;
    using JetBrains.Annotations;

    [Interceptor(typeof(AutoNotifyPropertyChangedInterceptor))]
    public abstract class TraderParametersEditFormViewModel : AutoNotifyBaseClass
    {
        [CanBeNull]
        public virtual string Caption { get; set; }

        [NotNull]
        public static TraderParametersEditFormViewModel Create()
        {
            // Caption is virtual, so the proxy created here can raise change notification when it
            // is set.
            return AutoNotifyPropertyChangedProxyCreator.Instance.Create<TraderParametersEditFormViewModel>();
        }
    }
}
