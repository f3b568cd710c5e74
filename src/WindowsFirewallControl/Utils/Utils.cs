/*
 * Takes ownership of a file, then grants or removes full control for SYSTEM, by running takeown
 * and icacls hidden and waiting for each.
 */
using System.Diagnostics;

namespace WindowsFirewallControl.Utils
{
    internal class Utils
    {
        internal static void AllowFullControl(string fileName, bool value)
        {
            var path = fileName?.Trim('"') ?? string.Empty;
            // Only outer quotes are trimmed; a path that still holds a quote would break the
            // quoted argument, so it is skipped.
            if (path.Contains("\"")) return;

            if (RunHidden("takeown.exe", $"/f \"{path}\"") == 0)
            {
                // icacls runs only when takeown exits with 0.
                RunHidden("icacls.exe", $"\"{path}\" /{(value ? "grant SYSTEM:F" : "remove SYSTEM")}");
            }
        }

        private static int RunHidden(string fileName, string arguments)
        {
            using var process = new Process();
            process.StartInfo.UseShellExecute = false;
            process.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
            process.StartInfo.CreateNoWindow = true;
            process.StartInfo.FileName = fileName;
            process.StartInfo.Arguments = arguments;
            process.Start();
            process.WaitForExit();
            return process.ExitCode;
        }
    }
}
