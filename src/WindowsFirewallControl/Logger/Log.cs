using System;
using System.Diagnostics;

namespace WindowsFirewallControl.Logger
{
    internal static class Log
    {
        /// <summary>
        /// The event source that FirewallService writes its own entries to.
        /// </summary>
        private const string Source = "Windows Firewall Control Service";

        /// <summary>
        /// Writes one Warning entry whose message is the lines joined by new lines.
        /// </summary>
        internal static void Warning(int eventId, params string[] lines)
        {
            EventLog.WriteEntry(Source, string.Join(Environment.NewLine, lines), EventLogEntryType.Warning, eventId);
        }
    }
}
