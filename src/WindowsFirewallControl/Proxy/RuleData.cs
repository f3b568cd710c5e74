using System.Runtime.Serialization;

namespace WindowsFirewallControl
{
    /// <summary>
    /// One firewall rule as the client sees it. Hash is the key of the rule's COM handle.
    /// </summary>
    [DataContract]
    [KnownType(typeof(RuleDataExt))]
    public class RuleData
    {
        [DataMember]
        public string Action { get; set; }

        [DataMember]
        public string ApplicationName { get; set; }

        [DataMember]
        public string Description { get; set; }

        [DataMember]
        public string Direction { get; set; }

        [DataMember]
        public string Enabled { get; set; }

        [DataMember]
        public string Group { get; set; }

        [DataMember]
        public string LocalPorts { get; set; }

        [DataMember]
        public string Name { get; set; }

        [DataMember]
        public string Profiles { get; set; }

        [DataMember]
        public string Protocol { get; set; }

        [DataMember]
        public string RemoteAddresses { get; set; }

        [DataMember]
        public string RemotePorts { get; set; }

        [DataMember]
        public string ServiceName { get; set; }

        [DataMember]
        public int Hash { get; set; }
    }
}
