/*
 * Translates numeric firewall codes (network profile bitmasks, IP protocol numbers, edge traversal
 * modes) to and from display labels. The methods are stateless and independent of one another. The
 * int-to-label methods fall back to the number's invariant-culture text or to null. The
 * label-to-int methods fall back to a fixed default.
 */
using System.Globalization;

namespace WindowsFirewallControl.Proxy
{
    public static class Converters
    {
        /// <summary>
        /// The input is read as a bitmask of Domain=1, Private=2 and Public=4. For example, 5 = 1|4
        /// gives "Domain, Public". Both 7 and int.MaxValue give "All".
        /// </summary>
        public static string IntToLocation(int input)
        {
            const int domain = 1;
            const int @private = 2;
            const int domainPrivate = 3;
            const int @public = 4;
            const int domainPublic = 5;
            const int privatePublic = 6;
            const int domainPrivatePublic = 7;
            // int.MaxValue has every non-sign bit set, so it covers every profile bit.
            const int all = int.MaxValue;

            // Values with no case, such as 0 or 8, fall through to their invariant-culture decimal
            // text, for example "8".
            switch (input)
            {
                case domain:
                    return "Domain";
                case @private:
                    return "Private";
                case domainPrivate:
                    return "Domain, Private";
                case @public:
                    return "Public";
                case domainPublic:
                    return "Domain, Public";
                case privatePublic:
                    return "Private, Public";
                case domainPrivatePublic:
                    return "All";
                case all:
                    return "All";
            }

            // fallback
            return input.ToString(CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// This reverses IntToLocation for its labels. "All", unknown strings and null all give
        /// int.MaxValue rather than 7, so a round trip of 7 comes back as int.MaxValue.
        /// </summary>
        public static int StringToLocation(string input)
        {
            switch (input)
            {
                case "Domain":
                    return 1;
                case "Private":
                    return 2;
                case "Domain, Private":
                    return 3;
                case "Public":
                    return 4;
                case "Domain, Public":
                    return 5;
                case "Private, Public":
                    return 6;
                case "All":
                default:
                    return int.MaxValue;
            }
        }

        /// <summary>
        /// Most of these are IP protocol numbers. 256 lies outside the 0–255 protocol range and is
        /// used here to mean "Any".
        /// </summary>
        public static string IntToProtocol(int input)
        {
            const int icmpv4 = 1;
            const int igmp = 2;
            const int tcp = 6;
            const int udp = 17;
            const int any = 256;
            const int icmpv6 = 58;
            const int ipv6 = 41;
            const int gre = 47;

            switch (input)
            {
                case icmpv4:
                    return "ICMPv4";
                case igmp:
                    return "IGMP";
                case tcp:
                    return "TCP";
                case udp:
                    return "UDP";
                case any:
                    return "Any";
                case icmpv6:
                    return "ICMPv6";
                case ipv6:
                    return "IPv6";
                case gre:
                    return "GRE";
            }

            // fallback
            return input.ToString(CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Takes a protocol number as text, but only "6", "17" and "1" are translated. Any other
        /// string is returned unchanged, so "58" stays "58", whereas IntToProtocol(58) gives
        /// "ICMPv6".
        /// </summary>
        public static string StringToProtocol(string input)
        {
            switch (input)
            {
                case "6":
                    return "TCP";
                case "17":
                    return "UDP";
                case "1":
                    return "ICMPv4";
                default:
                    return input;
            }
        }

        /// <summary>
        /// Values outside 0–3 give null rather than the number's text, unlike IntToLocation and
        /// IntToProtocol.
        /// </summary>
        public static string IntToEdgeTraversal(int input)
        {
            const int block = 0;
            const int allow = 1;
            const int deferToApplication = 2;
            const int deferToUser = 3;

            switch (input)
            {
                case block:
                    return "Block edge traversal";
                case allow:
                    return "Allow edge traversal";
                case deferToApplication:
                    return "Defer to application";
                case deferToUser:
                    return "Defer to user";
                default:
                    return null;
            }
        }

        /// <summary>
        /// Gives the same labels for numeric text. Only the exact strings "0" to "3" match, so "01"
        /// or " 1" give null.
        /// </summary>
        public static string IntToEdgeTraversal(string input)
        {
            switch (input)
            {
                case "0":
                    return "Block edge traversal";
                case "1":
                    return "Allow edge traversal";
                case "2":
                    return "Defer to application";
                case "3":
                    return "Defer to user";
                default:
                    return null;
            }
        }

        /// <summary>
        /// Unknown labels and null give 0, the same as "Block edge traversal", so unrecognised
        /// input reads as blocking.
        /// </summary>
        public static int EdgeTraversalToInt(string input)
        {
            switch (input)
            {
                case "Block edge traversal":
                    return 0;
                case "Allow edge traversal":
                    return 1;
                case "Defer to application":
                    return 2;
                case "Defer to user":
                    return 3;
                default:
                    return 0;
            }
        }
    }
}
