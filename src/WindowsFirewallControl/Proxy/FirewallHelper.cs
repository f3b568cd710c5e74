using System;

namespace WindowsFirewallControl
{
    /// <summary>
    /// Represents a type of network connection for the purpose of filtering the Firewall Rule List.
    /// </summary>
    public enum ProfileType
    {
        /// <summary>
        /// Represents all network connections.
        /// </summary>
        All = Int32.MaxValue,

        /// <summary>
        /// Represents a Domain network connection for the purpose of filtering the Firewall Rule List.
        /// </summary>
        Domain = 1,

        /// <summary>
        /// Represents a Private network connection for the purpose of filtering the Firewall Rule List.
        /// </summary>
        Private = 2,

        /// <summary>
        /// Represents both a Domain and Private network connection for the purpose of filtering the Firewall Rule List.
        /// </summary>
        DomainPrivate = Domain + Private,

        /// <summary>
        /// Represents a Public connection for the purpose of filtering the Firewall Rule List.
        /// </summary>
        Public = 4,

        /// <summary>
        /// Represents both Domain and Public network connections for the purpose of filtering the Firewall Rule List.
        /// </summary>
        DomainPublic = Domain + Public,

        /// <summary>
        /// Represents both Private and Public network connections for the purpose of filtering the Firewall Rule List.
        /// </summary>
        PrivatePublic = Private + Public,
    }

    /// <summary>
    /// Represents the type of traffic for a specific Firewall rule.
    /// </summary>
    public enum RuleType
    {
        /// <summary>
        /// Specifies rule for Outbound traffic for a specific Firewall rule.
        /// </summary>
        Outbound,
        
        /// <summary>
        /// Specifies rule for Inbound traffic for a specific Firewall rule.
        /// </summary>
        Inbound,

        /// <summary>
        /// Specifies rule for Outbound and Inbound traffic for a specific Firewall rule.
        /// </summary>
        BothWays
    }
}
