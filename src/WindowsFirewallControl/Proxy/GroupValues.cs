using System;
using System.Runtime.InteropServices;
using System.Text;

namespace WindowsFirewallControl
{
    /// <summary>
    /// Display text of rule groups that the firewall reports as "@file.dll,-id" references.
    /// </summary>
    internal static class GroupValues
    {
        [DllImport("shlwapi.dll", CharSet = CharSet.Unicode)]
        private static extern int SHLoadIndirectString(string pszSource, StringBuilder pszOutBuf, int cchOutBuf, IntPtr ppvReserved);

        /// <summary>
        /// Gives the text in the user's language; false with a null value for any other name or
        /// when Windows cannot resolve the reference.
        /// </summary>
        internal static bool TryGetValue(string group, out string value)
        {
            value = null;
            if (group == null || !group.StartsWith("@")) return false;

            var buffer = new StringBuilder(1024);
            if (SHLoadIndirectString(group, buffer, buffer.Capacity, IntPtr.Zero) != 0) return false;

            value = buffer.ToString();
            return true;
        }
    }
}
