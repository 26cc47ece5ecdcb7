/*
 * Carries the old and new backend instance for an instance-replacement event; the old one is fixed
 * at construction, while NewInstance can still be reassigned by any code holding the args.
 */
using System;

namespace Jalvivex.ClientTerminal.Framework.Settings.Collection
{
    public class InstanceChangedEventArgs<T> : EventArgs where T : class, ISettingsBackend
    {
        private readonly T oldInstance;
        private T newInstance;

        public InstanceChangedEventArgs(T oldInstance, T newInstance)
        {
            this.oldInstance = oldInstance;
            this.newInstance = newInstance;
        }

        public T OldInstance
        {
            get { return oldInstance; }
        }

        public T NewInstance
        {
            get { return newInstance; }
            set { newInstance = value; }
        }
    }
}
