using System.Collections.Generic;
using System.ServiceModel;

namespace WindowsFirewallControl
{
    /// <summary>
    /// The contract that the desktop client calls on net.pipe://localhost/WindowsFirewallControl.
    /// </summary>
    [ServiceContract(CallbackContract = typeof(IProxyCallback))]
    public interface IProxy
    {
        [OperationContract]
        bool Subscribe();

        [OperationContract]
        void Unsubscribe();

        [OperationContract]
        bool GetLockMode();

        [OperationContract]
        bool SetLockMode(string hash, bool locked);

        [OperationContract]
        bool GetShellIntegration(string filePath);

        [OperationContract]
        bool SetShellIntegration(string filePath, bool enabled);

        [OperationContract]
        bool GetStartWithWindows();

        [OperationContract]
        bool SetStartWithWindows(string filePath, bool enabled);

        [OperationContract]
        bool ImportPolicy(string policyPath);

        [OperationContract]
        bool ExportPolicy(string policyPath);

        [OperationContract]
        bool RestorePolicy();

        [OperationContract]
        bool ExecuteExternalApplication(int option);

        [OperationContract]
        bool GetActivationStatus();

        [OperationContract]
        bool SetActivationCode(string activationCode);

        [OperationContract]
        bool CheckActivationCode(string activationCode);

        [OperationContract]
        bool EnableService(string serviceName);

        [OperationContract]
        string GetInstallationId();

        [OperationContract]
        bool ToggleRule(RuleData ruleData);

        [OperationContract]
        bool DeleteRule(RuleData ruleData);

        [OperationContract]
        bool ModifyRule(RuleData ruleData);

        [OperationContract]
        bool CheckIfRuleExist(RuleDataExt ruleDataExt);

        [OperationContract]
        void CreateNewRule(RuleDataExt ruleData);

        [OperationContract]
        List<RuleData> GetRules();

        [OperationContract]
        bool CreateNewShortcut(string filePath, string shortcutPath);

        [OperationContract]
        bool CanUpdate(string version);

        [OperationContract]
        bool SetRuleTypes(RuleType ruleType);

        [OperationContract]
        RuleType GetRuleTypes();

        [OperationContract]
        Profile GetProfile();

        [OperationContract]
        bool SetProfile(Profile profile);

        [OperationContract]
        NotificationLevel GetNotificationLevel();

        [OperationContract]
        string SetNotificationLevel(NotificationLevel level);

        [OperationContract]
        bool GetNotificationSound();

        [OperationContract]
        bool SetNotificationSound(bool enabled);
    }
}
