using System;
using WindowsFirewallControl.Utils;
using Xunit;

namespace WindowsFirewallControl.Tests
{
    public class DataValidationsTests
    {
        [Fact]
        public void AddressesMatchListsAndInclusiveRanges()
        {
            Assert.True(DataValidations.IsIpAddressInRange("10.0.0.5", "192.168.1.1,10.0.0.5"));
            Assert.True(DataValidations.IsIpAddressInRange("10.0.0.9", "10.0.0.1-10.0.0.9"));
            Assert.True(DataValidations.IsIpAddressInRange("10.0.0.255", "10.0.0.1-10.0.1.9"));
            Assert.False(DataValidations.IsIpAddressInRange("10.0.1.10", "10.0.0.1-10.0.1.9"));
            Assert.False(DataValidations.IsIpAddressInRange("2.2.2.2", "1.1.1.1-2.2.2.2-3.3.3.3"));
        }

        [Fact]
        public void PortsMatchListsRangesAndIphttps()
        {
            Assert.True(DataValidations.IsPortInRange("80", "22,80"));
            Assert.True(DataValidations.IsPortInRange("8100", "8000-8100"));
            Assert.True(DataValidations.IsPortInRange("443", "80,IPHTTPS"));
            Assert.False(DataValidations.IsPortInRange("21", "22,8000-8100"));
            Assert.Throws<FormatException>(() => DataValidations.IsPortInRange("80", "http"));
        }

        [Fact]
        public void LocationsMatchTheRuleBits()
        {
            foreach (var connection in new[] { 1, 2, 4 })
            {
                Assert.True(DataValidations.IsLocationInRange(connection, 7));
                Assert.True(DataValidations.IsLocationInRange(connection, int.MaxValue));
            }

            Assert.True(DataValidations.IsLocationInRange(1, 5));
            Assert.False(DataValidations.IsLocationInRange(1, 6));
            Assert.True(DataValidations.IsLocationInRange(4, 6));
            Assert.False(DataValidations.IsLocationInRange(4, 3));
            Assert.False(DataValidations.IsLocationInRange(3, 7));
        }
    }
}
