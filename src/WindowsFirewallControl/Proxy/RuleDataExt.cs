using System;
using System.Runtime.Serialization;

namespace WindowsFirewallControl
{
    /// <summary>
    /// A blocked connection read from the event log, with what the rule data does not hold.
    /// </summary>
    [DataContract]
    public class RuleDataExt : RuleData
    {
        [DataMember]
        public string ProcessId { get; set; }

        [DataMember]
        public string LocalAddresses { get; set; }

        [DataMember]
        public string Signed { get; set; }

        [DataMember]
        public DateTime? TimeGenerated { get; set; }
    }
}
