// Stand-in for the Windows Firewall COM interop assembly (NetFwTypeLib), which is generated from
// the type library of FirewallAPI.dll on Windows and cannot be had here. It declares only the
// members that FirewallService calls. The interfaces are dispatch interfaces with the real ids, so
// on Windows each call binds by name to the real firewall objects; there is no firewall behind
// them anywhere else.
using System.Collections;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.CustomMarshalers;

namespace NetFwTypeLib
{
    public enum NET_FW_ACTION_
    {
        NET_FW_ACTION_BLOCK = 0,
        NET_FW_ACTION_ALLOW = 1
    }

    public enum NET_FW_RULE_DIRECTION_
    {
        NET_FW_RULE_DIR_IN = 1,
        NET_FW_RULE_DIR_OUT = 2
    }

    public enum NET_FW_IP_PROTOCOL_
    {
        NET_FW_IP_PROTOCOL_TCP = 6,
        NET_FW_IP_PROTOCOL_UDP = 17,
        NET_FW_IP_PROTOCOL_ANY = 256
    }

    [ComImport, Guid("98325047-C671-4174-8D81-DEFCD3F03186"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface INetFwPolicy2
    {
        INetFwRules Rules { get; }

        void RestoreLocalFirewallDefaults();
    }

    [ComImport, Guid("9C4C6277-5027-441E-AFAE-CA1F542DA009"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface INetFwRules : IEnumerable
    {
        void Add(INetFwRule rule);

        void Remove(string name);

        INetFwRule Item(string name);

        [DispId(-4)]
        [return: MarshalAs(UnmanagedType.CustomMarshaler, MarshalTypeRef = typeof(EnumeratorToEnumVariantMarshaler))]
        new IEnumerator GetEnumerator();
    }

    [ComImport, Guid("AF230D27-BABA-4E42-ACED-F524F22CFCE2"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface INetFwRule
    {
        string Name { get; set; }

        string Description { get; set; }

        string ApplicationName { get; set; }

        string serviceName { get; set; }

        int Protocol { get; set; }

        string LocalPorts { get; set; }

        string RemotePorts { get; set; }

        string RemoteAddresses { get; set; }

        NET_FW_RULE_DIRECTION_ Direction { get; set; }

        string InterfaceTypes { get; set; }

        bool Enabled { get; set; }

        string Grouping { get; set; }

        int Profiles { get; set; }

        NET_FW_ACTION_ Action { get; set; }
    }
}
