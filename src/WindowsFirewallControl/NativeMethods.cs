using System;
using System.Diagnostics;
using System.Runtime.InteropServices;

namespace WindowsFirewallControl
{
    /// <summary>
    /// Starts a program in the signed-in user's session from the service in session 0.
    /// </summary>
    internal static class NativeMethods
    {
        [StructLayout(LayoutKind.Sequential)]
        internal struct PROCESS_INFORMATION
        {
            public IntPtr hProcess;
            public IntPtr hThread;
            public uint dwProcessId;
            public uint dwThreadId;
        }

        [StructLayout(LayoutKind.Sequential)]
        private struct SECURITY_ATTRIBUTES
        {
            public int nLength;
            public IntPtr lpSecurityDescriptor;
            public bool bInheritHandle;
        }

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private struct STARTUPINFO
        {
            public int cb;
            public string lpReserved;
            public string lpDesktop;
            public string lpTitle;
            public uint dwX;
            public uint dwY;
            public uint dwXSize;
            public uint dwYSize;
            public uint dwXCountChars;
            public uint dwYCountChars;
            public uint dwFillAttribute;
            public uint dwFlags;
            public short wShowWindow;
            public short cbReserved2;
            public IntPtr lpReserved2;
            public IntPtr hStdInput;
            public IntPtr hStdOutput;
            public IntPtr hStdError;
        }

        private const uint MaximumAllowed = 0x2000000;
        private const uint TokenDuplicate = 0x0002;
        private const int SecurityIdentification = 1;
        private const int TokenPrimary = 1;
        private const uint NormalPriorityClass = 0x20;
        private const uint CreateNewConsole = 0x10;

        [DllImport("kernel32.dll")]
        private static extern uint WTSGetActiveConsoleSessionId();

        [DllImport("kernel32.dll", SetLastError = true)]
        private static extern IntPtr OpenProcess(uint dwDesiredAccess, bool bInheritHandle, uint dwProcessId);

        [DllImport("kernel32.dll", SetLastError = true)]
        private static extern bool CloseHandle(IntPtr hObject);

        [DllImport("advapi32.dll", SetLastError = true)]
        private static extern bool OpenProcessToken(IntPtr processHandle, uint desiredAccess, out IntPtr tokenHandle);

        [DllImport("advapi32.dll", SetLastError = true)]
        private static extern bool DuplicateTokenEx(IntPtr existingToken, uint desiredAccess, ref SECURITY_ATTRIBUTES tokenAttributes,
            int impersonationLevel, int tokenType, out IntPtr newToken);

        [DllImport("advapi32.dll", SetLastError = true, CharSet = CharSet.Unicode)]
        private static extern bool CreateProcessAsUser(IntPtr hToken, string lpApplicationName, string lpCommandLine,
            ref SECURITY_ATTRIBUTES lpProcessAttributes, ref SECURITY_ATTRIBUTES lpThreadAttributes, bool bInheritHandles,
            uint dwCreationFlags, IntPtr lpEnvironment, string lpCurrentDirectory, ref STARTUPINFO lpStartupInfo,
            out PROCESS_INFORMATION lpProcessInformation);

        /// <summary>
        /// Starts the program on winsta0\default of the active console session with the token of
        /// that session's winlogon process, and returns whether it started.
        /// </summary>
        internal static bool StartProcessAndBypassUAC(string applicationName, out PROCESS_INFORMATION procInfo)
        {
            procInfo = new PROCESS_INFORMATION();
            var sessionId = WTSGetActiveConsoleSessionId();

            uint winlogonPid = 0;
            foreach (var process in Process.GetProcessesByName("winlogon"))
            {
                if ((uint)process.SessionId == sessionId) winlogonPid = (uint)process.Id;
            }

            var hProcess = OpenProcess(MaximumAllowed, false, winlogonPid);
            if (hProcess == IntPtr.Zero) return false;

            var hToken = IntPtr.Zero;
            var hTokenDup = IntPtr.Zero;
            try
            {
                if (!OpenProcessToken(hProcess, TokenDuplicate, out hToken)) return false;

                var attributes = new SECURITY_ATTRIBUTES();
                attributes.nLength = Marshal.SizeOf(attributes);
                if (!DuplicateTokenEx(hToken, MaximumAllowed, ref attributes, SecurityIdentification, TokenPrimary, out hTokenDup))
                    return false;

                var startupInfo = new STARTUPINFO();
                startupInfo.cb = Marshal.SizeOf(startupInfo);
                startupInfo.lpDesktop = @"winsta0\default";

                return CreateProcessAsUser(hTokenDup, applicationName, null, ref attributes, ref attributes, false,
                    NormalPriorityClass | CreateNewConsole, IntPtr.Zero, null, ref startupInfo, out procInfo);
            }
            finally
            {
                if (hTokenDup != IntPtr.Zero) CloseHandle(hTokenDup);
                if (hToken != IntPtr.Zero) CloseHandle(hToken);
                CloseHandle(hProcess);
            }
        }
    }
}
