/*
 * Puts a permission check in front of the Windsor-based window manager: each window creation is
 * first checked with the injected restriction manager, and this class passes availability queries
 * straight to that manager.
 */
using System;
using System.Collections.Generic;
using Jalvivex.ClientTerminal.Framework.Manager.Restrictions;
using Castle.Windsor;

namespace Jalvivex.ClientTerminal.Framework.Manager
{
    public class RestrictiveWindowManager : WindsorWindowManager, IWindowRestrictionManager, IWindowManagerEx
    {
        private readonly IWindowRestrictionManager windowRestrictionManager;

        public RestrictiveWindowManager(IWindsorContainer container, UIThreadHelper uiHelper, IWindowRestrictionManager windowRestrictionManager)
            : base(container, uiHelper)
        {
            this.windowRestrictionManager = windowRestrictionManager;
        }

        protected override IManagedPresenter Create(Type type, Dictionary<string, object> parameters)
        {
            // The check runs before base.Create, so a refused type throws here and no presenter or
            // view is built for it.
            if (!windowRestrictionManager.IsAvailable(type))
            {
                throw new InvalidOperationException("Current user can't open window of type " + type.Name);
            }
            return base.Create(type, parameters);
        }

        /// <summary>
        /// Lets callers test a type before requesting it, instead of catching the exception from
        /// Create.
        /// </summary>
        public bool IsAvailable(Type windowType)
        {
            return windowRestrictionManager.IsAvailable(windowType);
        }
    }
}
