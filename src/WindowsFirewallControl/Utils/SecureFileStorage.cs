using WindowsFirewallControl.Utils;

namespace FileAccessHelper
{
    /// <summary>
    /// Guards the client's files in lock mode through SYSTEM's full control on them.
    /// </summary>
    internal static class SecureFileStorage
    {
        /// <summary>
        /// Grants the service full control, before it moves or reads the file.
        /// </summary>
        internal static void UnprotectFile(string fileName)
        {
            Utils.AllowFullControl(fileName, true);
        }

        /// <summary>
        /// Removes the grant again.
        /// </summary>
        internal static void ProtectFile(string fileName)
        {
            Utils.AllowFullControl(fileName, false);
        }
    }
}
