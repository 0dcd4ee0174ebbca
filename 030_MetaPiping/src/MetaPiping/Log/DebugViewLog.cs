using System.Diagnostics;

namespace MetaPiping.Log
{
    /// <summary>
    /// Log lines for a debug-output viewer (the debugger's output window or DebugView).
    /// </summary>
    public static class DebugViewLog
    {
        /// <summary>
        /// Writes the message to the debug output.
        /// </summary>
        public static void LogMessage(string aMessage)
        {
            Trace.WriteLine(aMessage);
        }
    }
}
