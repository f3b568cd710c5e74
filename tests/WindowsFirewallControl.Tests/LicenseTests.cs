using System;
using WindowsFirewallControl.Utils;
using Xunit;

namespace WindowsFirewallControl.Tests
{
    public class LicenseTests
    {
        [Fact]
        public void EmptyInstallationIdGivesEmptyString()
        {
            Assert.Equal(0, License.GetSecureString(string.Empty).Length);
            Assert.Equal(0, License.GetSecureString(null).Length);
        }

        [Fact]
        public void RealInstallationIdIsRefusedWithoutKeyMaterial()
        {
            Assert.Throws<FormatException>(() => License.GetSecureString("A01B10C2"));
        }
    }
}
