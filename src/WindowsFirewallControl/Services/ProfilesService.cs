/*
 * Holds the names of the high-filtering block rules and of the rule groups; the fields are static
 * and writable, not constants.
 */
namespace WindowsFirewallControl.Services
{
    internal class ProfilesService
    {
        public static string InboundRule = "High Filtering profile - Block inbound connections";
        public static string OutboundRule = "High Filtering profile - Block outbound connections";
        public static string DefaultGroup = "Windows Firewall Control";
        public static string TemporaryGroup = "Temporary Rules";
    }
}
