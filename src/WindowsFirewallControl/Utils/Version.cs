/*
 * Maps the running OS major and minor version onto the WindowsVersion enum, which Program reads
 * once at startup.
 */
using System;

using WindowsFirewallControl.Enums;

namespace WindowsFirewallControl.Utils
{
    internal class Version
    {
        internal static string Info => "B877BD668744229A6F9B960A23F3F830B90EB3A1E19D35A5BF95F7C403740B85";

        internal static WindowsVersion GetWindowsVersion()
        {
            var os = Environment.OSVersion;
            switch (os.Version.Major)
            {
                case 5:
                    return WindowsVersion.WindowsXp;

                case 6:
                    switch (os.Version.Minor)
                    {
                        case 0:
                            return WindowsVersion.WindowsVista;

                        case 1:
                            return WindowsVersion.Windows7;

                        case 2:
                            return WindowsVersion.Windows8;
                    }
                    // Any major 6 release with a minor above 2, such as 6.3, breaks out here and
                    // reaches the Windows10 default.
                    break;

                case 10:
                    return WindowsVersion.Windows10;
            }

            // Any unlisted major version, such as 4 or 11, also ends here as Windows10.
            return WindowsVersion.Windows10;
        }
    }
}
