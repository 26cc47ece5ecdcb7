/*
 * Typed weak reference over a GCHandle of type Weak, which does not keep the target alive. Target
 * gives the object, or null after it has been collected. Because a collection can happen between
 * calls, read Target once and test that value rather than relying on IsAlive. Dispose passes on to
 * SafeGCHandle.
 */
using System;
using System.Runtime.InteropServices;

namespace Jalvivex.ClientTerminal.Framework.Weaks {
    public sealed class WeakReference<T> : IDisposable where T : class {
		
        private readonly SafeGCHandle safeHandle;

        public WeakReference(T target) {
            safeHandle = new SafeGCHandle(target, GCHandleType.Weak);
        }
		
        public T Target {
            get {
                return safeHandle.Handle.Target as T;
            }
        }
		
        public bool IsAlive {
            get {
                return safeHandle.Handle.Target != null;
            }
        }
		
        public void Dispose() {
            safeHandle.Dispose();
        }
    }
}
