using System;
using System.Runtime.InteropServices;

namespace Jalvivex.ClientTerminal.Framework.Weaks {
    /// <summary>
    /// A GC handle that is freed once, on Dispose or by the finalizer.
    /// </summary>
    public sealed class SafeGCHandle : SafeHandle {
        public SafeGCHandle(object target, GCHandleType type)
            : base(IntPtr.Zero, true) {
            SetHandle(GCHandle.ToIntPtr(GCHandle.Alloc(target, type)));
        }

        public GCHandle Handle {
            get { return GCHandle.FromIntPtr(handle); }
        }

        public override bool IsInvalid {
            get { return handle == IntPtr.Zero; }
        }

        protected override bool ReleaseHandle() {
            GCHandle.FromIntPtr(handle).Free();
            return true;
        }
    }
}
