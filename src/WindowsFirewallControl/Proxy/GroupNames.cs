namespace WindowsFirewallControl
{
    /// <summary>
    /// Rule groups that LocalizeGroupName keeps as the firewall reports them.
    /// </summary>
    internal static class GroupNames
    {
        internal const string BranchCache = "BranchCache - Content Retrieval (Uses HTTP)";
        internal const string Connect = "Connect";
    }
}
