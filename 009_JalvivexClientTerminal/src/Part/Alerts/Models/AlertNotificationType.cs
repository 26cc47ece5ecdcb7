/*
 * Alert notification flags; MessageBox | Sound gives 3, meaning both.
 */
using System;
using Jalvivex.Common.Utils;

namespace Jalvivex.ClientTerminal.Part.Alerts.Models {
    [Flags]
    public enum AlertNotificationType {
        None = 0,

        MessageBox = 1,

        Sound = 2
    }
}
