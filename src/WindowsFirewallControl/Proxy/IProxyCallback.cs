using System.ServiceModel;

namespace WindowsFirewallControl
{
    /// <summary>
    /// Pushes each blocked connection back to the subscribed client.
    /// </summary>
    public interface IProxyCallback
    {
        [OperationContract(IsOneWay = true)]
        void ProxyCallback(RuleDataExt ruleData);
    }
}
