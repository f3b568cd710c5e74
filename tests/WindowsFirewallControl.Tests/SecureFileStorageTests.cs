/*
 * Checks that UnprotectFile followed by ProtectFile runs icacls twice on the same path, first
 * granting SYSTEM full control and then removing that grant, by reading the log that the recording
 * scripts write.
 */
using System;
using System.Diagnostics;
using System.IO;
using FileAccessHelper;
using Xunit;

namespace WindowsFirewallControl.Tests
{
    public class SecureFileStorageTests
    {
        [Fact]
        public void ProtectRemovesTheGrantThatUnprotectGave()
        {
            // takeown.exe and icacls.exe on PATH are scripts that record how they were called.
            var folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString())).FullName;
            File.WriteAllText(Path.Combine(folder, "takeown.exe"), "#!/bin/sh\nexit 0\n");
            // Because "$*" joins all arguments with spaces, each icacls call becomes a single log
            // line.
            File.WriteAllText(Path.Combine(folder, "icacls.exe"), "#!/bin/sh\nprintf '%s\\n' \"$*\" >> \"$(dirname \"$0\")/log\"\n");
            // The shell scripts can only be started if they have the execute bit.
            Process.Start("chmod", $"+x \"{folder}/takeown.exe\" \"{folder}/icacls.exe\"").WaitForExit();
            var path = Environment.GetEnvironmentVariable("PATH");
            // Putting the folder first on PATH makes these scripts take priority over any other
            // programs with the same names.
            Environment.SetEnvironmentVariable("PATH", folder + Path.PathSeparator + path);
            try
            {
                SecureFileStorage.UnprotectFile(@"C:\Program Files\wfc.exe");
                SecureFileStorage.ProtectFile(@"C:\Program Files\wfc.exe");
            }
            finally
            {
                // Restoring PATH in finally stops a failing call from leaving the changed PATH in
                // place for other tests in this process.
                Environment.SetEnvironmentVariable("PATH", path);
            }

            // Takeown calls leave no log lines, so the log holds exactly these two icacls calls,
            // with the grant first and the removal second.
            Assert.Equal(new[] { @"C:\Program Files\wfc.exe /grant SYSTEM:F", @"C:\Program Files\wfc.exe /remove SYSTEM" },
                File.ReadAllLines(Path.Combine(folder, "log")));
        }
    }
}
