using System.ServiceProcess;

using FirewallControlService;

namespace WindowsFirewallControl
{
    internal class Service : ServiceBase
    {
        /// <summary>
        /// Kept for the lifetime of the service so the WCF host stays open.
        /// </summary>
        private FirewallService firewallService;

        public Service()
        {
            ServiceName = "WindowsFirewallControl";
        }

        protected override void OnStart(string[] args)
        {
            firewallService = new FirewallService();
            firewallService.StartServiceHost();
        }
    }
}
