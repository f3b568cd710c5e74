namespace WindowsFirewallControl.Enums
{
    internal enum WindowsVersion
    {
        WindowsXp,
        WindowsVista,
        Windows7,
        Windows8,
        Windows10
    }
}
