using System;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.ServiceModel.Description;
using Xunit;

namespace WindowsFirewallControl.Tests
{
    public class ProxyContractTests
    {
        [Fact]
        public void ContractIsDuplexWithOneWayCallback()
        {
            var contract = ContractDescription.GetContract(typeof(IProxy));

            Assert.Equal(typeof(IProxyCallback), contract.CallbackContractType);
            var callback = contract.Operations.Single(o => o.Messages[0].Direction == MessageDirection.Output);
            Assert.Equal("ProxyCallback", callback.Name);
            Assert.True(callback.IsOneWay);
            Assert.Equal(33, contract.Operations.Count(o => o.Messages[0].Direction == MessageDirection.Input));
        }

        [Fact]
        public void RuleDataExtKeepsItsMembersWhenSentAsRuleData()
        {
            var sent = new RuleDataExt
            {
                Name = "app.exe",
                Hash = 42,
                ProcessId = "1234",
                LocalAddresses = "10.0.0.2",
                Signed = "Not Signed",
                TimeGenerated = new DateTime(2026, 12, 19, 8, 30, 0, DateTimeKind.Utc)
            };
            var serializer = new DataContractSerializer(typeof(RuleData));
            var stream = new MemoryStream();

            serializer.WriteObject(stream, sent);
            stream.Position = 0;
            var received = Assert.IsType<RuleDataExt>(serializer.ReadObject(stream));

            Assert.Equal("app.exe", received.Name);
            Assert.Equal(42, received.Hash);
            Assert.Equal("1234", received.ProcessId);
            Assert.Equal("10.0.0.2", received.LocalAddresses);
            Assert.Equal("Not Signed", received.Signed);
            Assert.Equal(sent.TimeGenerated, received.TimeGenerated);
        }
    }
}
