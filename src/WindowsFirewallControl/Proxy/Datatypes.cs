/*
 * Enumerations for firewall settings and import outcomes. The Location values follow the profile
 * bitmask used by the Converters label mappings.
 */
namespace WindowsFirewallControl
{
    public enum Location
    {
        Domain = 1,
        Private = 2,
        DomainPrivate = 3,
        Public = 4,
        DomainPublic = 5,
        PrivatePublic = 6,
        /// <summary>
        /// 2147483647 is int.MaxValue, the same value Converters maps to "All".
        /// </summary>
        All = 2147483647
    }

    public enum Profile
    {
        High = 0,
        Medium = 1,
        Low = 2,
        Disabled = 3,
    }

    public enum NotificationLevel
    {
        High = 0,
        Medium = 1,
        Low = 2,
        Disabled = 3
    }

    public enum Log
    {
        Allowed = 1,
        Blocked = 2,
        All = 0,
        None = 3
    }

    public enum Direction
    {
        Outbound = 0,
        Inbound = 1,
        BothWays = 2
    }

    public enum ImportResult
    {
        CompleteDone = 0,
        PartialDone = 1,
        InvalidFormat = 2,
        CommunicationError = 3
    }
}
