/*
 * Sequentially laid-out structs for reading a screen point and mouse hook data from native memory.
 * The field order fixes the native layout, so it must not change.
 */
using System;
using System.Runtime.InteropServices;

// ReSharper disable InconsistentNaming

namespace Jalvivex.ClientTerminal.Framework.Manager.Views.Wpf {
    [StructLayout(LayoutKind.Sequential)]
    public struct ApiPoint {
        public Int32 X;
        public Int32 Y;
    }



    
    [StructLayout(LayoutKind.Sequential)]
    public struct MouseHookStruct {
        public ApiPoint pt;
        public Int32 hwnd;
        public Int32 hitTestCode;
        public Int32 dwExtraInfo;
    }
}
