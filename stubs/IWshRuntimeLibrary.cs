// Stand-in for the Windows Script Host interop assembly (IWshRuntimeLibrary), which is generated
// from the type library of wshom.ocx on Windows and cannot be had here. It declares only the
// members that FirewallService calls to make the startup shortcut. The interfaces are dispatch
// interfaces with the real ids, so on Windows each call binds by name to the real shell objects.
using System.Runtime.InteropServices;

namespace IWshRuntimeLibrary
{
    /// <summary>
    /// The shell object's IWshShell3 interface.
    /// </summary>
    [ComImport, Guid("41904400-BE18-11D3-A28B-00104BD35090"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface WshShell
    {
        [return: MarshalAs(UnmanagedType.IDispatch)]
        object CreateShortcut(string PathLink);
    }

    [ComImport, Guid("F935DC23-1CF0-11D0-ADB9-00C04FD58A0B"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IWshShortcut
    {
        string TargetPath { get; set; }

        string Description { get; set; }

        string WorkingDirectory { get; set; }

        void Save();
    }
}
