using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;

namespace WindowsFirewallControl.Utils
{
    internal class DataValidations
    {
        /// <summary>
        /// Validate if the IP Address is contained in the specified IP range.
        /// </summary>
        /// <param name="ipToCheck">Ip Address to check.</param>
        /// <param name="ipRange">Ip range to check.</param>
        internal static bool IsIpAddressInRange(string ipToCheck, string ipRange)
        {
            // Entries are separated by commas. A single address must match exactly, and an "a-b"
            // range includes both ends.
            var ipNum = IpToNumber(ipToCheck);

            foreach (var ip in ipRange.Split(','))
            {
                var addresses = ip.Split('-');
                // An entry with more than one dash matches nothing.
                switch (addresses.Count())
                {
                    case 1:
                        if (IpToNumber(addresses[0]) == ipNum)
                            return true;
                        break;

                    case 2:
                        if (IpToNumber(addresses[0]) <= ipNum && ipNum <= IpToNumber(addresses[1]))
                            return true;
                        break;
                }
            }

            return false;
        }

        /// <summary>
        /// Validate if the port is within the specified port range.
        /// </summary>
        /// <param name="portToCheck">Port number to check.</param>
        /// <param name="portRange">Port range to check.</param>
        internal static bool IsPortInRange(string portToCheck, string portRange)
        {
            // The keyword IPHTTPS is treated as port 443.
            if (portRange.Contains("IPHTTPS"))
            {
                portRange = portRange.Replace("IPHTTPS", "443");
            }

            // A port or range bound that is not numeric makes int.Parse throw instead of returning
            // false.
            var port = int.Parse(portToCheck);

            foreach (var p in portRange.Split(','))
            {
                var ports = p.Split('-');
                switch (ports.Count())
                {
                    case 1:
                        if (int.Parse(ports[0]) == port) return true;
                        break;
                    case 2:
                        if (int.Parse(ports[0]) <= port && port <= int.Parse(ports[1])) return true;
                        break;
                }
            }

            return false;
        }

        /// <summary>
        /// Validate if the specified connection location is included in the rule location.
        /// </summary>
        /// <param name="connectionLocation">Connection location value to validate.</param>
        /// <param name="ruleLocation">Location value of the rule.</param>
        internal static bool IsLocationInRange(int connectionLocation, int ruleLocation)
        {
            // Locations act as bit values 1, 2 and 4. A rule value of 3, 5 or 6 combines two of
            // them, e.g. 5 = 1 | 4; All (7 or int.MaxValue) holds every one. Any other connection
            // value returns false.
            if (ruleLocation == 7 || ruleLocation == int.MaxValue)
                return connectionLocation == 1 || connectionLocation == 2 || connectionLocation == 4;

            switch (connectionLocation)
            {
                case 1:
                    if (ruleLocation == 1 ||
                        ruleLocation == 3 ||
                        ruleLocation == 5)
                        return true;
                    break;

                case 2:
                    if (ruleLocation == 2 ||
                        ruleLocation == 3 ||
                        ruleLocation == 6)
                        return true;
                    break;

                case 4:
                    if (ruleLocation == 4 ||
                        ruleLocation == 5 ||
                        ruleLocation == 6)
                        return true;
                    break;
            }

            return false;
        }


        private static double? IpToNumber(string ipAddress)
        {
            var ipArr = ipAddress.Split('.');
            if (ipArr.Length != 4) return 0.0;

            if (!IPAddress.TryParse(ipAddress, out var ip) || ip.AddressFamily != AddressFamily.InterNetwork) return 0.0;

            double result = 0;
            for (var i = ipArr.Length - 1; i >= 0; i--)
            {
                result += int.Parse(ipArr[i]) % 256 * Math.Pow(256, 3 - i);
            }
            return result;
        }
    }
}
