/*
 * Generic factory that returns a TObject for a concrete type, given either as a Type or as a type
 * argument constrained to TObject.
 */
using System;
using Jalvivex.ClientTerminal.Framework.Manager;

namespace Jalvivex.ClientTerminal.Framework.Factory
{
    public interface IObjectFactory<TObject>
    {
        TObject Get(Type specificObjectType);
        TObject Get<T>() where T : TObject;
    }
}
