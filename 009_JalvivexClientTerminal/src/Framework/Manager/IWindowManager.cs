/*
 * Gets window presenters by type, either as a type argument or as a Type, with or without
 * parameters. PresenterCreated passes the manager and the presenter.
 */
using System;
using System.Collections.Generic;

namespace Jalvivex.ClientTerminal.Framework.Manager
{
    public interface IWindowManager
    {
        T Get<T>(Dictionary<string, object> parameters) where T : IManagedPresenter;
        T Get<T>() where T : IManagedPresenter;

        IManagedPresenter Get(Type type);
        IManagedPresenter Get(Type type,
            Dictionary<string, object> parameters);

        event Action<IWindowManager, IManagedPresenter> PresenterCreated;
    }
}
