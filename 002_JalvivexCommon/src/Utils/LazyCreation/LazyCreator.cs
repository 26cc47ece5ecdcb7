/*
 * Holds a factory and runs it on the first read of Component, then returns that same cached result
 * on later reads.
 */
using System;

namespace Jalvivex.Common.Utils.LazyCreation
{
    public class LazyCreator<TComponent> : IComponentCreator<TComponent>
    {
        private readonly Func<TComponent> creatingFunction;

        private bool created;
        private TComponent component;

        public LazyCreator(Func<TComponent> creatingFunction)
        { 
            this.creatingFunction = creatingFunction;
        }

        public TComponent Component
        {
            get
            {
                // A separate flag, rather than a null check, marks creation, so a null result is
                // cached too. No lock is taken. If the factory throws, the flag stays false and
                // the next read calls it again.
                if(!created)
                {
                    component = creatingFunction();
                    created = true;
                }

                return component;
            }
        }
    }
}
