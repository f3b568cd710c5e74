using WindowsFirewallControl.Proxy;
using Xunit;

namespace WindowsFirewallControl.Tests
{
    public class ConvertersTests
    {
        [Fact]
        public void LocationLabelsConvertBothWays()
        {
            for (var location = 1; location <= 6; location++)
                Assert.Equal(location, Converters.StringToLocation(Converters.IntToLocation(location)));

            Assert.Equal("Domain, Public", Converters.IntToLocation(5));
            Assert.Equal("All", Converters.IntToLocation(7));
            Assert.Equal("All", Converters.IntToLocation(int.MaxValue));
            Assert.Equal(int.MaxValue, Converters.StringToLocation("All"));
        }

        [Fact]
        public void ProtocolLabelsConvertBothWays()
        {
            Assert.Equal("TCP", Converters.IntToProtocol(6));
            Assert.Equal("UDP", Converters.IntToProtocol(17));
            Assert.Equal("Any", Converters.IntToProtocol(256));
            Assert.Equal("ICMPv6", Converters.IntToProtocol(58));
            Assert.Equal("TCP", Converters.StringToProtocol("6"));
            Assert.Equal("UDP", Converters.StringToProtocol("17"));
            Assert.Equal("ICMPv4", Converters.StringToProtocol("1"));
            Assert.Equal("58", Converters.StringToProtocol("58"));
        }

        [Fact]
        public void EdgeTraversalLabelsConvertBothWays()
        {
            for (var value = 0; value <= 3; value++)
            {
                var label = Converters.IntToEdgeTraversal(value);
                Assert.Equal(label, Converters.IntToEdgeTraversal(value.ToString()));
                Assert.Equal(value, Converters.EdgeTraversalToInt(label));
            }

            Assert.Equal("Defer to user", Converters.IntToEdgeTraversal(3));
        }

        [Fact]
        public void UnknownValuesFallBack()
        {
            Assert.Equal("9", Converters.IntToLocation(9));
            Assert.Equal("132", Converters.IntToProtocol(132));
            Assert.Equal(int.MaxValue, Converters.StringToLocation("Nowhere"));
            Assert.Equal(int.MaxValue, Converters.StringToLocation(null));
            Assert.Null(Converters.IntToEdgeTraversal(4));
            Assert.Null(Converters.IntToEdgeTraversal((string)null));
            Assert.Equal(0, Converters.EdgeTraversalToInt(null));
            Assert.Equal(0, Converters.EdgeTraversalToInt("Sometimes"));
        }
    }
}
