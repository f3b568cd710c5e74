/*
 * Starts the program as a Windows service, after loading embedded assemblies and recording the
 * detected Windows version once.
 */
using System.ServiceProcess;


using WindowsFirewallControl.Enums;
using WindowsFirewallControl.Utils;

namespace WindowsFirewallControl
{
    internal static class Program
    {
        internal static WindowsVersion WindowsVersion;

        private static void Main()
        {
            // Attach runs first so that assemblies embedded by Costura resolve before any later
            // code needs them.
            Costura.AssemblyLoader.Attach();
            WindowsVersion = Version.GetWindowsVersion();
            // ServiceBase.Run blocks until the service stops.
            ServiceBase.Run(new ServiceBase[] { new Service() });
        }
    }
}
