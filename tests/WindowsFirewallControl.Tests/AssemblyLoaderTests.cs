using System;
using System.Linq;
using Costura;
using Xunit;

namespace WindowsFirewallControl.Tests
{
    public class AssemblyLoaderTests
    {
        [Fact]
        public void ResolvesTheStubsEmbeddedInTheExe()
        {
            Assert.Contains("costura.stubs.dll", typeof(Program).Assembly.GetManifestResourceNames());

            var stubs = AssemblyLoader.ResolveAssembly(null, new ResolveEventArgs("Stubs, Version=1.0.0.0, Culture=neutral"));

            Assert.Equal("Stubs", stubs.GetName().Name);
            Assert.NotNull(stubs.GetType("WindowsFirewallControl.ZipStorer"));
        }

        [Fact]
        public void UnknownAssemblyGivesNull()
        {
            Assert.Null(AssemblyLoader.ResolveAssembly(null, new ResolveEventArgs("NoSuchAssembly")));
        }
    }
}
