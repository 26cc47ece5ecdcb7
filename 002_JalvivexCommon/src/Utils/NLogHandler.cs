namespace Jalvivex.Common.Utils
{
    public static class NLogHandler
    {
#pragma warning disable IDE0060 // Remove unused parameter
        /// <summary>
        /// The body is empty so a breakpoint can be set here to stop whenever it is called.
        /// </summary>
        public static void DebugOnErrors(string levelText, string message) // can be used for "Break on Exceptions"
        {
        }
#pragma warning restore IDE0060 // Remove unused parameter
    }
}
