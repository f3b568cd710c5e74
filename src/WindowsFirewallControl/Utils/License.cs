/*
 * Derives a per-machine installation ID from the system drive's volume serial number and turns it
 * into a SecureString taken from the decoded key material. ReadInstallationId tries WMI first,
 * then GetVolumeInformation, and falls back to a fixed ID when neither gives eight characters.
 * Each character of the serial is then substituted through VolumeKey. GetSecureString takes that
 * ID and, for each character, uses OffsetKey to pick a two-character pair from that character's
 * own 32-character block of the material.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Management;
using System.Runtime.InteropServices;
using System.Security;
using System.Text;

using WindowsFirewallControl.Logger;

namespace WindowsFirewallControl.Utils
{
    internal partial class License
    {
        internal static string ReadInstallationId()
        {
            // Takes the drive letter from the system directory's root, for example 'C' from
            // "C:\Windows\System32".
            var drive = Path.GetPathRoot(Environment.SystemDirectory).First();

            // Try to retrieve the volume serial number by WMI query and OS Interop function.
            var volumeId = GetVolumeIdByWmi(drive);
            if (volumeId.Length != 8) volumeId = GetVolumeIdByInterop(drive);

            // If both methods fail use default value.
            if (volumeId.Length != 8) return "A01B10C2";

            // Substitute each char of the volume serial number using the volume key table.
            var installationId = new StringBuilder();
            foreach (var currChar in volumeId)
            {
                // VolumeKey has keys only for the digits 0-9 and uppercase A-F, so any other
                // character throws KeyNotFoundException.
                installationId.Append(VolumeKey[currChar]);
            }

            return installationId.ToString();
        }

        internal static SecureString GetSecureString(string installationId)
        {
            // An empty or null ID returns an empty SecureString without reading KeyMaterial.
            if (string.IsNullOrEmpty(installationId)) return new SecureString();

            var decoded = Encoding.UTF8.GetString(Convert.FromBase64String(KeyMaterial));
            var secureString = new SecureString();

            var chars = installationId.ToCharArray();
            // Offsets are computed lazily inside the foreach. Each ID character must be an
            // OffsetKey key, and the decoded text must hold 32 characters per ID character. For
            // example, index 2 with a table value of 5 gives 64 + 10 = 74, so characters 74 and 75
            // are appended.
            var offsets = Enumerable.Range(0, installationId.Length).Select(i => i * 32 + 2 * OffsetKey[chars[i]]);

            foreach (var offset in offsets)
            {
                secureString.AppendChar(decoded[offset]);
                secureString.AppendChar(decoded[offset + 1]);
            }

            return secureString;
        }

        private static string GetVolumeIdByWmi(char c)
        {
            string serialNumber = string.Empty;

            try
            {
                using (var disk = new ManagementObject($@"win32_logicaldisk.deviceid=""{c}:"""))
                {
                    disk.Get();
                    // If the property is null, ToString throws; the catch below then leaves the
                    // result empty.
                    serialNumber = disk["VolumeSerialNumber"].ToString();
                }
            }
            catch (Exception exception)
            {
                // On failure the method returns whatever serialNumber held, normally empty, which
                // sends the caller on to the interop path.
                Logger.Log.Warning(203, "Message: Failed to retrieve the Installation ID using WMI.",
                    $"Volume: {serialNumber}", $"Exception: {exception}");
            }

            return serialNumber;
        }

        private static string GetVolumeIdByInterop(char c)
        {
            string serialNumber = string.Empty;

            try
            {
                uint serNum = 0;
                uint maxCompLen = 0;
                uint vFlags = 0;

                // Invoke the GetVolumeInformation function.
                StringBuilder volumenameProdbuff = null;
                StringBuilder fileSystemNameBuffer = null;
                // Passing null buffers with zero sizes asks only for the serial number, component
                // length and flags.
                var logString = GetVolumeInformation($@"{c}:\", volumenameProdbuff, 0, ref serNum, ref maxCompLen,
                    ref vFlags, fileSystemNameBuffer, 0);

                // A nonzero return means the call succeeded; otherwise serialNumber stays empty.
                if (logString != 0)
                {
                    // Eight hex digits keep leading zeros, as the WMI path gives them.
                    serialNumber = serNum.ToString("X8");
                }
            }
            catch (Exception exception)
            {
                Logger.Log.Warning(204, "Message: Failed to retrieve the Installation ID using Interop.",
                    $"Volume: {serialNumber}", $"Exception: {exception}");
            }

            return serialNumber;
        }

        [DllImport("kernel32.dll", EntryPoint = "GetVolumeInformation")]
        private static extern long GetVolumeInformation(string pathName, StringBuilder volumeNameBuffer, uint volumeNameSize, ref uint volumeSerialNumber, ref uint maximumComponentLength, ref uint fileSystemFlags, StringBuilder fileSystemNameBuffer, uint fileSystemNameSize);
    }

    internal partial class License
    {
        private static string KeyMaterial = "KEY_MATERIAL_PLACEHOLDER";

        /// <summary>
        /// Maps each hex digit to a distinct value from 0 to 15, so each pair starts at an even
        /// position 0-30 within its 32-character block.
        /// </summary>
        private static readonly Dictionary<char, int> OffsetKey = new Dictionary<char, int>
            {
                {'0', 7}, {'1', 11}, {'2', 4}, {'3', 14}, {'4', 1}, {'5', 2}, {'6', 15}, {'7', 0}, {'8', 10}, {'9', 6},
                {'A', 3}, {'B', 9}, {'C', 5}, {'D', 13}, {'E', 8}, {'F', 12}
            };

        /// <summary>
        /// Maps one-to-one onto the same sixteen hex digits, so an eight-character serial stays
        /// valid input for GetSecureString.
        /// </summary>
        internal static readonly Dictionary<char, char> VolumeKey = new Dictionary<char, char>
            {
                {'0', 'A'}, {'1', '8'}, {'2', '7'}, {'3', 'B'}, {'4', 'E'}, {'5', 'D'}, {'6', '3'}, {'7', 'C'},
                {'8', '5'}, {'9', 'F'}, {'A', '2'}, {'B', '9'}, {'C', '1'}, {'D', '4'}, {'E', '0'}, {'F', '6'}
            };
    }
}
