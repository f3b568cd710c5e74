using System;
using System.Runtime.InteropServices;
using System.Security.Cryptography.X509Certificates;

namespace WindowsFirewallControl.Utils
{
    /// <summary>
    /// Authenticode checks for the executables named in blocked-connection notifications.
    /// </summary>
    internal static class SignatureChecker
    {
        /// <summary>
        /// Simple name of the signer certificate of the last file whose signature held.
        /// </summary>
        internal static string certSubjectName;

        private static readonly Guid WintrustActionGenericVerifyV2 = new Guid("00AAC56B-CD44-11D0-8CC2-00C04FC295EE");
        private const uint WtdUiNone = 2;
        private const uint WtdRevokeNone = 0;
        private const uint WtdChoiceFile = 1;
        private const uint WtdStateActionIgnore = 0;

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private struct WINTRUST_FILE_INFO
        {
            public uint cbStruct;
            public string pcwszFilePath;
            public IntPtr hFile;
            public IntPtr pgKnownSubject;
        }

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private struct WINTRUST_DATA
        {
            public uint cbStruct;
            public IntPtr pPolicyCallbackData;
            public IntPtr pSIPClientData;
            public uint dwUIChoice;
            public uint fdwRevocationChecks;
            public uint dwUnionChoice;
            public IntPtr pFile;
            public uint dwStateAction;
            public IntPtr hWVTStateData;
            public IntPtr pwszURLReference;
            public uint dwProvFlags;
            public uint dwUIContext;
            public IntPtr pSignatureSettings;
        }

        [DllImport("wintrust.dll", CharSet = CharSet.Unicode)]
        private static extern int WinVerifyTrust(IntPtr hwnd, [MarshalAs(UnmanagedType.LPStruct)] Guid pgActionID, ref WINTRUST_DATA pWVTData);

        /// <summary>
        /// Returns whether the file's embedded Authenticode signature holds.
        /// </summary>
        internal static bool VerifyEmbeddedSignature(string fileName)
        {
            var fileInfo = new WINTRUST_FILE_INFO
            {
                cbStruct = (uint)Marshal.SizeOf(typeof(WINTRUST_FILE_INFO)),
                pcwszFilePath = fileName
            };
            var pFile = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(WINTRUST_FILE_INFO)));
            try
            {
                Marshal.StructureToPtr(fileInfo, pFile, false);
                var data = new WINTRUST_DATA
                {
                    cbStruct = (uint)Marshal.SizeOf(typeof(WINTRUST_DATA)),
                    dwUIChoice = WtdUiNone,
                    fdwRevocationChecks = WtdRevokeNone,
                    dwUnionChoice = WtdChoiceFile,
                    pFile = pFile,
                    dwStateAction = WtdStateActionIgnore
                };

                if (WinVerifyTrust(IntPtr.Zero, WintrustActionGenericVerifyV2, ref data) != 0) return false;
            }
            finally
            {
                Marshal.DestroyStructure(pFile, typeof(WINTRUST_FILE_INFO));
                Marshal.FreeHGlobal(pFile);
            }

            using (var certificate = SignerCertificate(fileName))
            {
                certSubjectName = certificate.GetNameInfo(X509NameType.SimpleName, false);
            }

            return true;
        }

        /// <summary>
        /// Returns true when the file's signer certificate has been revoked.
        /// </summary>
        internal static bool CheckCertificateRevocation(string fileName)
        {
            using (var certificate = SignerCertificate(fileName))
            using (var chain = new X509Chain())
            {
                chain.ChainPolicy.RevocationMode = X509RevocationMode.Online;
                chain.ChainPolicy.RevocationFlag = X509RevocationFlag.EntireChain;
                chain.Build(certificate);

                foreach (var status in chain.ChainStatus)
                {
                    if (status.Status.HasFlag(X509ChainStatusFlags.Revoked)) return true;
                }

                return false;
            }
        }

        private static X509Certificate2 SignerCertificate(string fileName)
        {
            return new X509Certificate2(X509Certificate.CreateFromSignedFile(fileName));
        }
    }
}
