/*
 * String keys for built-in presets, grouped into orders, positions and tool windows. Being const,
 * they are copied into callers at compile time, so changing a value means rebuilding every
 * dependent.
 */
using System;

namespace Jalvivex.ClientTerminal.Framework.Menu.Preset {
    public static class PresetNames {
        public const String OrdersAll = "allorders";
        public const String OrdersExecutions = "executions";
        public const String OrdersOpen = "openorders";

        public const String PositionsAll = "allpositions";
        public const String PositionsOpen = "openpositions";

        public const String ActivityLog = "activitylog";
        public const String Clock = "clock";
        public const String WindowSettings = "windowsettings";
        public const String Preferences = "preferences";
    }
}
