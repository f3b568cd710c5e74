using System;
using System.Linq;
using System.IO;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.Collections.Generic;
using System.Diagnostics;
using System.Management;
using System.Text;
using System.Text.RegularExpressions;
using IWshRuntimeLibrary;
using NetFwTypeLib;
using Microsoft.Win32;
using System.Threading;
using System.Reflection;
using System.Security;
using System.Security.Cryptography;
using System.Diagnostics.Eventing.Reader;
using System.Timers;
using System.Runtime.InteropServices;
using Timer = System.Timers.Timer;

namespace FirewallControlService
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, ConcurrencyMode = ConcurrencyMode.Single)]
    internal class FirewallService : WindowsFirewallControl.IProxy
    {
        #region Variables

        private string startupFolder;
        private string windows;
        private int firstRuleID;
        public static EventLogWatcher eventWatcher;
        private static EventLogQuery eventQuery;
        private ServiceHost serviceHost;
        private static WindowsFirewallControl.IProxyCallback callbackChannel = null;
        private static Timer timer = null;
        private static WindowsFirewallControl.NotificationLevel notificationLevel = WindowsFirewallControl.NotificationLevel.Disabled;
        private static WindowsFirewallControl.Profile currentProfile = WindowsFirewallControl.Profile.Disabled;
        private static bool activated = false;
        private static string current = Thread.CurrentThread.CurrentCulture.ToString();
        public static Dictionary<int, INetFwRule> ruleHandles;
        private static List<WindowsFirewallControl.RuleData> rulesCollection;
        private static List<WindowsFirewallControl.RuleData> ruleCollectionCached;
        private static List<WindowsFirewallControl.RuleData> ruleCollectionToReceiveNotifications;
        private RegistryKey registryKey;
        private static Dictionary<string, DateTime> notificationCache;
        private EventLog firewallEventLog;
        private INetFwPolicy2 firewallPolicy;
        [DllImport("kernel32.dll", EntryPoint = "QueryDosDevice")]
        static extern uint QueryDosDevice(string lpDeviceName, StringBuilder lpTargetPath, int ucchMax);
        #endregion

        #region Constructor

        public FirewallService()
        {
            startupFolder = Environment.GetFolderPath(Environment.SpecialFolder.CommonStartup);
            windows = Environment.GetFolderPath(Environment.SpecialFolder.Windows) + @"\";
            firewallEventLog = new EventLog("Windows Firewall Control Log", Environment.MachineName);
            firewallPolicy = Activator.CreateInstance(Type.GetTypeFromProgID("HNetCfg.FwPolicy2")) as INetFwPolicy2;

            if (Environment.OSVersion.Version.Major > 5)
            {
                if (Environment.OSVersion.Version.Minor == 0)
                    firstRuleID = 5152;
                else
                    firstRuleID = 5157;
            }
        }
        #endregion

        #region Proxy

        public void StartServiceHost()
        {
            serviceHost =
                        new ServiceHost(typeof(FirewallService),
                            new Uri("net.pipe://localhost"));

            NetNamedPipeBinding binding = new NetNamedPipeBinding();
            binding.ReceiveTimeout = TimeSpan.MaxValue;
            binding.CloseTimeout = TimeSpan.MaxValue;

            serviceHost.AddServiceEndpoint(typeof(WindowsFirewallControl.IProxy), binding, "WindowsFirewallControl");
            serviceHost.CloseTimeout = TimeSpan.MaxValue;

            try
            {
                serviceHost.Open();
            }
            catch (Exception ex)
            {
                EventLog.WriteEntry("Windows Firewall Control Service", "Cannot create wfc_firewall_service pipe; " + ex.ToString(), EventLogEntryType.Error, 101);
            }
        }

        public bool Subscribe()
        {
            if (firstRuleID == 5157)
            {
                eventQuery = new EventLogQuery("Security", PathType.LogName, "*[System[EventID=5157]]");
            }
            else if (firstRuleID == 5152)
            {
                eventQuery = new EventLogQuery("Microsoft-Windows-Windows Firewall With Advanced Security/Firewall", PathType.LogName, "*[System[EventID=5152]]");
            }

            eventWatcher = new EventLogWatcher(eventQuery);
            eventWatcher.EventRecordWritten += new EventHandler<EventRecordWrittenEventArgs>(OnRuleEventWritten);

            RemoveObsoleteRules();
            notificationCache = new Dictionary<string, DateTime>();
            ruleHandles = new Dictionary<int, INetFwRule>();
            rulesCollection = new List<WindowsFirewallControl.RuleData>();
            ruleCollectionToReceiveNotifications = new List<WindowsFirewallControl.RuleData>();
            ruleCollectionCached = new List<WindowsFirewallControl.RuleData>();

            LoadRules();
            CreateCachedRulesCollection();
            CreateCachedCollectionForCheck();

            try
            {
                callbackChannel = OperationContext.Current.GetCallbackChannel<WindowsFirewallControl.IProxyCallback>();

                timer = new Timer();
                timer.Interval = 30000;
                timer.Elapsed += new ElapsedEventHandler(DeleteCacheRecords);
                timer.Enabled = false;

                return true;
            }
            catch (Exception ex)
            {
                EventLog.WriteEntry("Windows Firewall Control Service", "Cannot create callback interface; " + ex.ToString(), EventLogEntryType.Error, 102);
                return false;
            }
        }

        public void OnRuleEventWritten(object obj, EventRecordWrittenEventArgs arg)
        {
            if (activated && currentProfile == WindowsFirewallControl.Profile.Medium && notificationLevel != WindowsFirewallControl.NotificationLevel.Disabled)
            {
                if (arg.EventRecord != null)
                {
                    try
                    {
                        WindowsFirewallControl.RuleDataExt ruleDataExt = new WindowsFirewallControl.RuleDataExt();
                        CreateNewRuleFromString(ruleDataExt, arg.EventRecord.Properties[1].Value.ToString());
                        ruleDataExt.ProcessId = arg.EventRecord.Properties[0].Value.ToString();
                        ruleDataExt.Direction = ParseDirection(arg.EventRecord.Properties[2].Value.ToString());
                        ruleDataExt.LocalAddresses = arg.EventRecord.Properties[3].Value.ToString();
                        ruleDataExt.LocalPorts = arg.EventRecord.Properties[4].Value.ToString();
                        ruleDataExt.RemoteAddresses = arg.EventRecord.Properties[5].Value.ToString();
                        ruleDataExt.RemotePorts = arg.EventRecord.Properties[6].Value.ToString();
                        ruleDataExt.Protocol = NormalizeProtocol(arg.EventRecord.Properties[7].Value.ToString());
                        ruleDataExt.TimeGenerated = arg.EventRecord.TimeCreated;

                        if ((!notificationCache.ContainsKey(ruleDataExt.ApplicationName.ToLower())) && ruleDataExt.Direction == "Outbound")
                        {
                            if (ruleDataExt.Protocol == "TCP" || ruleDataExt.Protocol == "UDP" || ruleDataExt.Protocol == "Any")
                            {
                                if (CheckConnectionForServicesDummySolution(ruleDataExt) && ((ICommunicationObject)callbackChannel).State == CommunicationState.Opened)
                                {
                                    if (!notificationCache.ContainsKey(ruleDataExt.ApplicationName.ToLower()))
                                    {
                                        notificationCache.Add(ruleDataExt.ApplicationName.ToLower(), DateTime.Now);
                                    }

                                    ruleDataExt.Signed = CheckForSignature(ruleDataExt.ApplicationName);

                                    ThreadPool.QueueUserWorkItem(state => callbackChannel.ProxyCallback(ruleDataExt));
                                }
                            }
                        }
                    }
                    catch { }
                }
            }
        }

        internal string NormalizeProtocol(string protocol)
        {
            switch (protocol)
            {
                case "17":
                    return "UDP";
                case "6":
                    return "TCP";
                case "256":
                    return "Any";
                default:
                    return protocol;
            }
        }

        internal string ParseDirection(string direction)
        {
            switch (direction)
            {
                case "%%14593":
                    return "Outbound";
                default:
                    return "Inbound";
            }
        }

        public void Unsubscribe()
        {
            try
            {
                callbackChannel = null;
                eventWatcher.EventRecordWritten -= new EventHandler<EventRecordWrittenEventArgs>(OnRuleEventWritten);
                eventWatcher.Dispose();
                timer.Elapsed -= new ElapsedEventHandler(DeleteCacheRecords);
                timer = null;
                ruleHandles = null;
                notificationCache = null;
                ruleCollectionCached = null;
                rulesCollection = null;
            }
            catch { }
        }

        private static void CreateNewRuleFromString(WindowsFirewallControl.RuleDataExt ruleDataExt, string applicationName)
        {
            if (applicationName.StartsWith(@"\device\mup\", StringComparison.OrdinalIgnoreCase))
            {
                ruleDataExt.ApplicationName = @"\\?\UNC" + applicationName.Substring(11, applicationName.Length - 11);
                ruleDataExt.Name = CreateRuleNameFromPath(ruleDataExt.ApplicationName);
                return;
            }

            if (applicationName == "System" || applicationName == "" || applicationName == "System Idle Process" || applicationName == "Secure System")
            {
                ruleDataExt.Name = "System process";
                ruleDataExt.ApplicationName = "System";
                return;
            }

            try
            {
                if (applicationName != null)
                {
                    string drive = applicationName.Substring(23, 1);
                    if (drive == @"\")
                    {
                        drive = applicationName.Substring(0, 23);
                    }
                    else
                    {
                        drive = applicationName.Substring(0, 24);
                    }

                    ruleDataExt.ApplicationName = applicationName.Replace(drive, LookupDriveLetter(drive));
                    ruleDataExt.Name = CreateRuleNameFromPath(ruleDataExt.ApplicationName);
                }
            }
            catch (Exception ex)
            {
                EventLog.WriteEntry("Windows Firewall Control Service", "Cannot create rule name from string; " + ex.ToString(), EventLogEntryType.Warning, 168);
            }
        }

        private static string LookupDriveLetter(string devicePath)
        {
            for (char c = 'C'; c <= 'Z'; c++)
            {
                string drivePath = c + ":";
                if (string.Compare(QueryDosDeviceCommand(drivePath), devicePath, true) == 0)
                {
                    return drivePath;
                }
            }
            return null;
        }

        private static string QueryDosDeviceCommand(string driveName)
        {
            StringBuilder stringBuilderQueryDosDevice = new StringBuilder(250);
            QueryDosDevice(driveName, stringBuilderQueryDosDevice, 250);
            return stringBuilderQueryDosDevice.ToString();
        }

        private static bool CheckConnectionForServicesDummySolution(WindowsFirewallControl.RuleDataExt ruleDataExt)
        {
            try
            {
                if (ruleDataExt.ApplicationName.Contains("svchost.exe") || ruleDataExt.ApplicationName.Contains("services.exe"))
                {
                    if (ruleDataExt.RemoteAddresses != "*")
                    {
                        return false;
                    }
                }

                if (ruleDataExt.ApplicationName == "System" || string.Compare(ruleDataExt.ApplicationName, "System Idle Process", true) == 0)
                {
                    if (notificationLevel != WindowsFirewallControl.NotificationLevel.High)
                        return false;
                    else
                        return true;
                }

                foreach (WindowsFirewallControl.RuleData item in ruleCollectionCached)
                {
                    if (ruleDataExt.ApplicationName == item.ApplicationName)
                    {
                        if (item.Action == "Block" && item.Protocol == "Any")
                        {
                            return false;
                        }
                        else if (item.RemotePorts != null && item.RemotePorts.Contains(ruleDataExt.RemotePorts))
                        {
                            return false;
                        }
                        else if (item.RemoteAddresses != null && item.RemoteAddresses.Contains(ruleDataExt.RemoteAddresses))
                        {
                            return false;
                        }
                    }
                }

                List<WindowsFirewallControl.RuleData> blockingRules = ruleCollectionToReceiveNotifications.FindAll(
                    delegate (WindowsFirewallControl.RuleData item)
                    {
                        return item.Action == "Block" && item.Protocol == "Any" && item.ApplicationName == ruleDataExt.ApplicationName;
                    });

                if (blockingRules.Count > 0)
                {
                    return false;
                }

                List<WindowsFirewallControl.RuleData> blockingRulesForSpecificPorts = ruleCollectionToReceiveNotifications.FindAll(
                    delegate (WindowsFirewallControl.RuleData item)
                    {
                        return item.Action == "Block" && (item.Protocol == "TCP" || item.Protocol == "UDP") && item.ApplicationName == ruleDataExt.ApplicationName;
                    });

                if (blockingRulesForSpecificPorts.Count > 0)
                {
                    foreach (WindowsFirewallControl.RuleData item in blockingRulesForSpecificPorts)
                    {
                        if (item.RemotePorts == null)
                        {
                            return false;
                        }
                        else if (item.RemotePorts.Contains(ruleDataExt.RemotePorts))
                        {
                            return false;
                        }
                    }

                    return true;
                }
                else
                {
                    return true;
                }
            }
            catch
            {
                return true;
            }
        }

        private static string CheckForSignature(string applicationName)
        {
            if (WindowsFirewallControl.Utils.SignatureChecker.VerifyEmbeddedSignature(applicationName))
            {
                if (!WindowsFirewallControl.Utils.SignatureChecker.CheckCertificateRevocation(applicationName))
                {
                    return "Signed (" + WindowsFirewallControl.Utils.SignatureChecker.certSubjectName + ")";
                }
                else
                {
                    return "Signed (" + WindowsFirewallControl.Utils.SignatureChecker.certSubjectName + ") - Certificate Revoked";
                }
            }
            else
            {
                return "Not Signed";
            }
        }

        private void DeleteCacheRecords(object sender, ElapsedEventArgs e)
        {
            List<string> notificationCacheRemove = new List<string>();
            DateTime dateTimeCurrent = DateTime.Now;

            foreach (KeyValuePair<string, DateTime> kvp in notificationCache)
            {
                TimeSpan timeDifference = dateTimeCurrent.Subtract(kvp.Value);

                if (timeDifference.Seconds > 30 || timeDifference.Minutes > 0)
                {
                    notificationCacheRemove.Add(kvp.Key);
                }
            }

            if (notificationCacheRemove.Count > 0)
            {
                foreach (string removeItem in notificationCacheRemove)
                {
                    notificationCache.Remove(removeItem);
                }
            }
        }
        #endregion

        #region Lock Mode Functions

        public bool GetLockMode()
        {
            registryKey = Registry.LocalMachine.OpenSubKey("SOFTWARE\\Microsoft\\FwcMgmt");

            if (registryKey != null)
            {
                if (registryKey.GetValue("") != null)
                {
                    if ((string)registryKey.GetValue("") != string.Empty)
                    {
                        return false;
                    }
                    else
                    {
                        return true;
                    }
                }
                else
                {
                    return true;
                }
            }
            else
            {
                return true;
            }
        }

        public bool SetLockMode(string hash, bool locked)
        {
            string culture = Thread.CurrentThread.CurrentCulture.ToString();
            string folder = AppDomain.CurrentDomain.BaseDirectory.TrimEnd('\\');
            string[] files = { folder + @"\wfc.exe", folder + @"\sqlceca40.dll", folder + @"\" + culture + @"\wfc.exe" };

            if (locked)
            {
                try
                {
                    foreach (string f in files)
                    {
                        if (File.Exists(f))
                        {
                            string guidString = Guid.NewGuid().ToString();
                            string tempFileName = Path.GetDirectoryName(f) + "\\" + guidString + ".temp";

                            FileAccessHelper.SecureFileStorage.UnprotectFile(f);

                            if (File.Exists(f))
                            {
                                File.Move(f, tempFileName);
                            }

                            using (WindowsFirewallControl.ZipStorer zip = WindowsFirewallControl.ZipStorer.Create(f, string.Empty))
                            {
                                zip.AddFile(WindowsFirewallControl.ZipStorer.Compression.Deflate, tempFileName, guidString, string.Empty);
                            }

                            File.Delete(tempFileName);
                        }
                    }

                    registryKey = Registry.LocalMachine.CreateSubKey("SOFTWARE\\Microsoft\\FwcMgmt");
                    registryKey.SetValue("", hash);

                    foreach (string file in files)
                    {
                        FileAccessHelper.SecureFileStorage.ProtectFile(file);
                    }

                    timer.Enabled = false;
                    return true;
                }
                catch
                {
                    return false;
                }
            }
            else
            {
                if (!locked)
                {
                    try
                    {
                        registryKey = Registry.LocalMachine.OpenSubKey("SOFTWARE\\Microsoft\\FwcMgmt");

                        if (registryKey != null && registryKey.GetValue("") != null && hash == registryKey.GetValue("").ToString())
                        {
                            using (RegistryKey key = Registry.LocalMachine.OpenSubKey("SOFTWARE\\Microsoft\\FwcMgmt", true))
                                key?.DeleteValue("");

                            foreach (string f in files)
                            {
                                string guid = Guid.NewGuid().ToString();
                                string tempFileName = Path.GetDirectoryName(f) + "\\" + guid + ".temp";

                                if (File.Exists(f))
                                {
                                    FileAccessHelper.SecureFileStorage.UnprotectFile(f);

                                    lock (this)
                                    {
                                        using (WindowsFirewallControl.ZipStorer zip = WindowsFirewallControl.ZipStorer.Open(f, FileAccess.Read))
                                        {
                                            List<WindowsFirewallControl.ZipStorer.ZipFileEntry> dir = zip.ReadCentralDir();
                                            foreach (WindowsFirewallControl.ZipStorer.ZipFileEntry entry in dir)
                                            {
                                                zip.ExtractFile(entry, tempFileName);
                                            }
                                        }
                                    }
                                }

                                if (File.Exists(f))
                                {
                                    File.Delete(f);
                                    File.Move(tempFileName, f);
                                }
                            }

                            foreach (string file in files)
                            {
                                FileAccessHelper.SecureFileStorage.ProtectFile(file);
                            }

                            GetNotificationLevel();

                            return true;
                        }
                        else
                        {
                            return false;
                        }
                    }
                    catch (Exception ex)
                    {
                        EventLog.WriteEntry("Windows Firewall Control Service", "Cannot disable lock mode; " + ex.ToString(), EventLogEntryType.Error, 183);
                        return false;
                    }
                }
                else
                {
                    return false;
                }
            }
        }

        #endregion

        #region Shell Integration Functions

        internal string GetRunningServiceName()
        {
            Dictionary<string, string> wmi = new Dictionary<string, string>();
            wmi.Add("Win32_Service.Name='BFE'", "Windows Firewall Control");
            wmi.Add("Win32_Service.Name='MBAMService'", "Draberia Anti-malware");
            wmi.Add("Win32_Service.Name='K7Srvsc'", "K7 Total Security");

            foreach (var service in wmi.Keys)
            {
                using (ManagementObject managementObject = new ManagementObject(service))
                {
                    managementObject.Get();

                    if (managementObject["State"].ToString() == "Running")
                    {
                        return wmi[service];
                    }
                }
            }

            return "none";
        }

        public bool GetShellIntegration(string filePath)
        {
            registryKey = Registry.ClassesRoot.OpenSubKey("exefile\\shell\\Unblock with Windows Firewall Control");

            if (registryKey != null && registryKey.GetValue("") != null)
            {
                if (registryKey.GetValue("").ToString() == filePath + " /UNBLOCK \"%1\"")
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            else
            {
                return false;
            }
        }

        public bool SetShellIntegration(string filePath, bool enabled)
        {
            registryKey = Registry.ClassesRoot.OpenSubKey("exefile\\shell");

            if (registryKey != null)
            {
                if (enabled)
                {
                    return CreateShellLinkEntries(filePath);
                }
                else if (!enabled)
                {
                    registryKey = Registry.ClassesRoot.OpenSubKey("exefile\\shell", true);
                    registryKey.DeleteSubKeyTree("Unblock with Windows Firewall Control");
                    registryKey.DeleteSubKeyTree("Block with Windows Firewall Control");
                    return true;
                }
            }
            else
            {
                if (enabled)
                {
                    return CreateShellLinkEntries(filePath);
                }
            }

            return false;
        }

        private bool CreateShellLinkEntries(string filePath)
        {
            try
            {
                if (!IsInServiceFolder(filePath))
                {
                    return false;
                }

                registryKey = Registry.ClassesRoot.CreateSubKey("exefile\\shell\\Unblock with Windows Firewall Control");
                registryKey.SetValue("", filePath + " /UNBLOCK \"%1\"");

                registryKey = Registry.ClassesRoot.CreateSubKey("exefile\\shell\\Unblock with Windows Firewall Control\\Command");
                registryKey.SetValue("", filePath + @" /UNBLOCK ""%1""");

                registryKey = Registry.ClassesRoot.CreateSubKey("exefile\\shell\\Block with Windows Firewall Control");
                registryKey.SetValue("", filePath + " /BLOCK \"%1\"");

                registryKey = Registry.ClassesRoot.CreateSubKey("exefile\\shell\\Block with Windows Firewall Control\\Command");
                registryKey.SetValue("", filePath + " /BLOCK \"%1\"");
                return true;
            }
            catch
            {
                return false;
            }
        }
        #endregion

        #region Startup Integration Functions

        /// <summary>
        /// Whether the file lies in the service's folder, beside the client's files that lock mode guards.
        /// Shortcuts and shell verbs written for all users point only there.
        /// </summary>
        private static bool IsInServiceFolder(string file)
        {
            return string.Compare(Path.GetDirectoryName(Path.GetFullPath(file.Trim('"'))), AppDomain.CurrentDomain.BaseDirectory.TrimEnd('\\'), true) == 0;
        }

        public bool GetStartWithWindows()
        {
            if (File.Exists(startupFolder + "\\Windows Firewall Control.lnk"))
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        public bool SetStartWithWindows(string filePath, bool enabled)
        {
            try
            {
                if (enabled)
                {
                    return CreateNewShortcut(filePath + @"\wfc.exe", startupFolder);
                }
                else if (!enabled && File.Exists(startupFolder + "\\Windows Firewall Control.lnk"))
                {
                    File.Delete(startupFolder + "\\Windows Firewall Control.lnk");
                    return true;
                }

                return false;
            }
            catch (Exception ex)
            {
                EventLog.WriteEntry("Windows Firewall Control Service", "Cannot set startup integration; " + ex.ToString(), EventLogEntryType.Error, 106);

                return false;
            }
        }
        #endregion

        #region Import and Export Functions

        public bool ImportPolicy(string policyPath)
        {
            try
            {
                lock (this)
                {
                    SetNotificationLevel(WindowsFirewallControl.NotificationLevel.Disabled);
                    SetProfile(WindowsFirewallControl.Profile.Low);

                    using (Process process = new Process())
                    {
                        process.StartInfo.UseShellExecute = false;
                        process.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
                        process.StartInfo.CreateNoWindow = true;
                        process.StartInfo.FileName = System.Environment.SystemDirectory + @"\netsh.exe";
                        process.StartInfo.Arguments = "advfirewall import \"" + (policyPath ?? string.Empty).Replace("\"", string.Empty) + "\"";

                        process.Start();
                        process.WaitForExit();
                    }
                }

                LoadRules();
                CreateCachedCollectionForCheck();
                CreateCachedRulesCollection();

                return true;
            }
            catch (Exception ex)
            {
                EventLog.WriteEntry("Windows Firewall Control Service", "Cannot import policy; " + ex.ToString(), EventLogEntryType.Error, 107);

                return false;
            }
        }

        public bool ExportPolicy(string policyPath)
        {
            try
            {
                lock (this)
                {
                    using (Process process = new Process())
                    {
                        process.StartInfo.UseShellExecute = false;
                        process.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
                        process.StartInfo.CreateNoWindow = true;
                        process.StartInfo.FileName = System.Environment.SystemDirectory + @"\netsh.exe";
                        process.StartInfo.Arguments = "advfirewall export \"" + (policyPath ?? string.Empty).Replace("\"", string.Empty) + "\"";

                        process.Start();
                        process.WaitForExit();
                    }
                }

                return true;
            }
            catch (Exception ex)
            {
                EventLog.WriteEntry("Windows Firewall Control Service", "Cannot export policy; " + ex.ToString(), EventLogEntryType.Error, 108);

                return false;
            }
        }
        #endregion

        #region Rules Management

        public bool RestorePolicy()
        {
            try
            {
                firewallPolicy.RestoreLocalFirewallDefaults();
                SetNotificationLevel(WindowsFirewallControl.NotificationLevel.Disabled);
                SetProfile(WindowsFirewallControl.Profile.Low);
                LoadRules();
                CreateCachedRulesCollection();
                CreateCachedCollectionForCheck();
                return true;
            }
            catch (Exception ex)
            {
                EventLog.WriteEntry("Windows Firewall Control Service", "Cannot restore policy; " + ex.ToString(), EventLogEntryType.Error, 109);

                return false;
            }
        }
        #endregion

        #region External Application Execution

        public bool ExecuteExternalApplication(int option)
        {
            try
            {
                string applicationToExecute = string.Empty;

                if (option == 0)
                {
                    applicationToExecute = System.Environment.SystemDirectory + @"\taskkill.exe";
                }

                if (option == 1)
                {
                    applicationToExecute = System.Environment.SystemDirectory + @"\dism.exe";
                }

                if (option == 2)
                {
                    applicationToExecute = System.Environment.SystemDirectory + @"\slmgr.vbs";
                }

                if (option == 3)
                {
                    applicationToExecute = System.Environment.SystemDirectory + @"\sc.exe";
                }

                WindowsFirewallControl.NativeMethods.StartProcessAndBypassUAC(applicationToExecute, out _);
                return true;
            }
            catch
            {
                return false;
            }
        }

        internal string FormatProfiles(int profiles)
        {
            switch (profiles)
            {
                case int.MaxValue:
                    return "All";
                case 1:
                    return "LAN";
                case 2:
                    return "Dial-up";
                case 3:
                    return "LAN and Dial-up";
                case 4:
                    return "Wireless";
                case 5:
                    return "LAN and Wireless";
                case 6:
                    return "Wireless and Dial-up";
                case 7:
                    return "All";
                default:
                    return profiles.ToString();
            }
        }

        internal int ParseProfiles(string profiles)
        {
            switch (profiles)
            {
                case "All":
                    return int.MaxValue;
                case "LAN":
                    return 1;
                case "Dial-up":
                    return 2;
                case "LAN and Dial-up":
                    return 3;
                case "Wireless":
                    return 4;
                case "LAN and Wireless":
                    return 5;
                case "Wireless and Dial-up":
                    return 6;
                default:
                    return int.MaxValue;
            }
        }

        internal string FormatDirection(NET_FW_RULE_DIRECTION_ direction)
        {
            if (direction != NET_FW_RULE_DIRECTION_.NET_FW_RULE_DIR_IN)
            {
                return "Outbound";
            }

            return "Inbound";
        }

        internal string FormatAction(NET_FW_ACTION_ action)
        {
            if (action != NET_FW_ACTION_.NET_FW_ACTION_ALLOW)
            {
                return "Block";
            }

            return "Allow";
        }

        internal string FormatEnabled(bool enabled)
        {
            if (!enabled)
            {
                return "Disabled";
            }

            return "Enabled";
        }

        internal string LocalizeGroupName(string group)
        {

            if (group != null)
            {
                switch (group)
                {
                    case WindowsFirewallControl.GroupNames.BranchCache:
                    case WindowsFirewallControl.GroupNames.Connect:
                        return group;
                    default:
                        WindowsFirewallControl.GroupValues.TryGetValue(group, out string value);
                        if (value != null)
                            return value;
                        else
                            return group;
                }
            }

            return group;
        }

        internal string NullIfAny(string ports)
        {
            if (ports == "*")
            {
                return null;
            }

            return ports;
        }

        internal string FormatProtocol(int protocol)
        {
            switch (protocol)
            {
                case 1:
                    return "ICMPv4";
                case 2:
                    return "IGMP";
                case 6:
                    return "TCP";
                case 17:
                    return "UDP";
                case 41:
                    return "IPv6";
                case 47:
                    return "GRE";
                case 58:
                    return "ICMPv6";
                case 256:
                    return "Any";
                default:
                    return protocol.ToString();
            }
        }

        internal string CleanRemoteAddresses(string addresses)
        {
            if (addresses == "*")
            {
                return null;
            }

            return Regex.Replace(addresses, @"\A\s+|\s+\z", "");
        }
        #endregion

        #region Activation Functions

        public bool GetActivationStatus()
        {
            this.registryKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey("SOFTWARE\\Microsoft\\FwcMgmt");

            if (this.registryKey != null)
            {
                if (this.registryKey.GetValue("15496FB34335F793") != null)
                {
                    if (this.registryKey.GetValue("15496FB34335F793").ToString() == SecureStringToString(CreateSecureActivationString(ComputeSecureHashString())))
                    {
                        activated = true;
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
                else
                {
                    return false;
                }
            }
            else
            {
                return false;
            }
        }

        public bool SetActivationCode(string activationCode)
        {
            string secureString = SecureStringToString(CreateSecureActivationString(ComputeSecureHashString()));

            if (activationCode == secureString)
            {
                this.registryKey = Microsoft.Win32.Registry.LocalMachine.CreateSubKey("SOFTWARE\\Microsoft\\FwcMgmt");
                this.registryKey.SetValue("15496FB34335F793", secureString);
                activated = true;
                return true;
            }
            else
            {
                return false;
            }
        }

        public bool CheckActivationCode(string activationCode)
        {
            string secureString = SecureStringToString(CreateSecureActivationString(ComputeSecureHashString()));

            if (activationCode == secureString)
            {
                return true;
            }

            return false;
        }

        public bool EnableService(string serviceName)
        {
           string serviceArgs = string.Empty;

           switch (serviceName)
            {
                case "wfcs":
                   serviceArgs = "BFE";
                   break;
                case "mbamservice":
                    serviceArgs = "MBAMService";
                    break;
                case "k7srvsc":
                    serviceArgs = "K7Srvsc";
                    break;
            }

            using (Process process = new Process())
            {
                process.StartInfo.UseShellExecute = false;
                process.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
                process.StartInfo.CreateNoWindow = true;
                process.StartInfo.FileName = System.Environment.SystemDirectory + @"\net.exe";
                process.StartInfo.Arguments = "start \"" + serviceArgs + "\"";

                process.Start();
                process.WaitForExit();

                process.StartInfo.Arguments = "start " + serviceArgs;

                process.Start();
                process.WaitForExit();
            }

            return true;
        }

        public string GetInstallationId()
        {
            return ComputeSecureHashString();
        }
        #endregion

        #region Rules Proxy

        public bool ToggleRule(WindowsFirewallControl.RuleData ruleData)
        {
            INetFwRule firewallRule = null;

            if (ruleHandles.ContainsKey(ruleData.Hash))
            {
                firewallRule = ruleHandles[ruleData.Hash];
            }

            if (ruleData.Action == "Allow")
            {
                firewallRule.Action = NET_FW_ACTION_.NET_FW_ACTION_ALLOW;
            }
            else if (ruleData.Action == "Block")
            {
                firewallRule.Action = NET_FW_ACTION_.NET_FW_ACTION_BLOCK;
            }

            if (ruleData.Enabled == "Enabled")
            {
                firewallRule.Enabled = true;
            }
            else if (ruleData.Enabled == "Disabled")
            {
                firewallRule.Enabled = false;
            }

            int location = rulesCollection.FindIndex(item => item.Hash == ruleData.Hash);
            rulesCollection.RemoveAt(location);
            rulesCollection.Insert(location, ruleData);

            if (ruleData.Action == "Allow")
            {
                CreateCachedRulesCollection();
            }
            else
            {
                CreateCachedCollectionForCheck();
            }

            return true;
        }

        public bool DeleteRule(WindowsFirewallControl.RuleData ruleData)
        {
            INetFwRule firewallRule = null;

            if (ruleHandles.ContainsKey(ruleData.Hash))
            {
                firewallRule = ruleHandles[ruleData.Hash];
            }

            firewallRule.Name = "";
            firewallPolicy.Rules.Remove("");

            ruleHandles.Remove(ruleData.Hash);
            rulesCollection.Remove(rulesCollection.Single(item => item.Hash == ruleData.Hash));

            CreateCachedCollectionForCheck();
            CreateCachedRulesCollection();

            return true;
        }

        public bool ModifyRule(WindowsFirewallControl.RuleData ruleData)
        {
            try
            {
                INetFwRule firewallRule = null;

                if (ruleHandles.ContainsKey(ruleData.Hash))
                {
                    firewallRule = ruleHandles[ruleData.Hash];
                }

                if (firewallRule != null)
                {
                    firewallRule.ApplicationName = ruleData.ApplicationName;
                    firewallRule.Name = ruleData.Name;
                    firewallRule.Grouping = ruleData.Group;
                    firewallRule.Description = ruleData.Description;

                    firewallRule.Profiles = ParseProfiles(ruleData.Profiles);
                    firewallRule.serviceName = ruleData.ServiceName;

                    if (ruleData.Protocol == "TCP")
                    {
                        firewallRule.Protocol = (int)NET_FW_IP_PROTOCOL_.NET_FW_IP_PROTOCOL_TCP;
                        firewallRule.LocalPorts = ruleData.LocalPorts;
                        firewallRule.RemotePorts = ruleData.RemotePorts;
                    }
                    else if (ruleData.Protocol == "UDP")
                    {
                        firewallRule.Protocol = (int)NET_FW_IP_PROTOCOL_.NET_FW_IP_PROTOCOL_UDP;
                        firewallRule.LocalPorts = ruleData.LocalPorts;
                        firewallRule.RemotePorts = ruleData.RemotePorts;
                    }
                    else if (ruleData.Protocol == "ICMPv4")
                    {
                        firewallRule.Protocol = 1;
                    }
                    else if (ruleData.Protocol == "ICMPv6")
                    {
                        firewallRule.Protocol = 58;
                    }
                    else if (ruleData.Protocol == "Any")
                    {
                        if (firewallRule.LocalPorts != null)
                        {
                            firewallRule.LocalPorts = null;
                        }

                        if (firewallRule.RemotePorts != null)
                        {
                            firewallRule.RemotePorts = null;
                        }

                        firewallRule.Protocol = (int)NET_FW_IP_PROTOCOL_.NET_FW_IP_PROTOCOL_ANY;
                    }

                    firewallRule.RemoteAddresses = ruleData.RemoteAddresses;

                    if (ruleData.Direction == "Outbound")
                    {
                        firewallRule.Direction = NET_FW_RULE_DIRECTION_.NET_FW_RULE_DIR_OUT;
                    }
                    else if (ruleData.Direction == "Inbound")
                    {
                        firewallRule.Direction = NET_FW_RULE_DIRECTION_.NET_FW_RULE_DIR_IN;
                    }

                    int location = rulesCollection.FindIndex(item => item.Hash == ruleData.Hash);
                    rulesCollection.RemoveAt(location);
                    rulesCollection.Insert(location, ruleData);

                    CreateCachedCollectionForCheck();
                    CreateCachedRulesCollection();

                    return true;
                }

                return false;
            }
            catch
            {
                return false;
            }
        }

        public bool CheckIfRuleExist(WindowsFirewallControl.RuleDataExt ruleDataExt)
        {
            foreach (WindowsFirewallControl.RuleData item in rulesCollection)
            {
                if (item.ApplicationName != null)
                {
                    if ((string.Compare(item.ApplicationName, ruleDataExt.ApplicationName, true) == 0 && item.Action == ruleDataExt.Action) && item.Protocol == ruleDataExt.Protocol)
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        public void CreateNewRule(WindowsFirewallControl.RuleDataExt ruleData)
        {
            INetFwRule firewallRule = Activator.CreateInstance(Type.GetTypeFromProgID("HNetCfg.FwRule")) as INetFwRule;

            if (ruleData.Name == null)
            {
                string path = CreateRuleNameFromPath(ruleData.ApplicationName);
                if (path == string.Empty)
                {
                    ruleData.Name = System.IO.Path.GetFileName(ruleData.ApplicationName);
                }
                else
                {
                    ruleData.Name = System.IO.Path.GetFileName(ruleData.ApplicationName) + " from " + CreateRuleNameFromPath(ruleData.ApplicationName) + " at ";
                }
            }

            firewallRule.Name = ruleData.Name;

            if (ruleData.Action == "Allow")
            {
                firewallRule.Action = NET_FW_ACTION_.NET_FW_ACTION_ALLOW;
                firewallRule.Description = "Created by Windows Firewall Control at " + firewallRule.Name;
            }
            else if (ruleData.Action == "Block")
            {
                firewallRule.Action = NET_FW_ACTION_.NET_FW_ACTION_BLOCK;
                firewallRule.Description = "Created by Windows Firewall Control at " + firewallRule.Name;
            }

            if (ruleData.Group == "Block Applications Group")
            {
                firewallRule.Description = "Created by Windows Firewall Control and added to block applications group";
            }

            if (ruleData.Direction == "Outbound" || ruleData.Direction == "All")
            {
                firewallRule.Direction = NET_FW_RULE_DIRECTION_.NET_FW_RULE_DIR_OUT;
            }
            else if (ruleData.Direction == "Inbound")
            {
                firewallRule.Direction = NET_FW_RULE_DIRECTION_.NET_FW_RULE_DIR_IN;
            }

            firewallRule.Enabled = true;
            firewallRule.Grouping = ruleData.Group;
            firewallRule.InterfaceTypes = "All";
            firewallRule.ApplicationName = ruleData.ApplicationName;
            firewallRule.serviceName = ruleData.ServiceName;

            if (ruleData.Protocol == "ICMPv6")
            {
                if (ruleData.RemoteAddresses != null)
                {
                    firewallRule.RemoteAddresses = ruleData.RemoteAddresses;
                }

                firewallRule.Protocol = 58;
            }
            else
            {
                if (ruleData.RemoteAddresses != null)
                {
                    firewallRule.RemoteAddresses = ruleData.RemoteAddresses;
                }

                if (ruleData.Protocol == "TCP")
                {
                    firewallRule.Protocol = (int)NET_FW_IP_PROTOCOL_.NET_FW_IP_PROTOCOL_TCP;
                }
                else if (ruleData.Protocol == "UDP")
                {
                    firewallRule.Protocol = (int)NET_FW_IP_PROTOCOL_.NET_FW_IP_PROTOCOL_UDP;
                }
                else if (ruleData.Protocol == "ICMPv4")
                {
                    firewallRule.Protocol = 1;
                }

                if (ruleData.LocalPorts != null)
                {
                    firewallRule.LocalPorts = ruleData.LocalPorts;
                }

                if (ruleData.RemotePorts != null)
                {
                    firewallRule.RemotePorts = ruleData.RemotePorts;
                }
            }

            firewallPolicy.Rules.Add(firewallRule);

            LoadRules();

            if (ruleData.Direction == "All")
            {
                ruleData.Direction = "Inbound";
                CreateNewRule(ruleData);
            }

            if (ruleData.Action == "Allow")
            {
                CreateCachedRulesCollection();
            }
            else
            {
                CreateCachedCollectionForCheck();
            }
        }

        public List<WindowsFirewallControl.RuleData> GetRules()
        {
            LoadRules();
            return rulesCollection;
        }

        public bool CreateNewShortcut(string filePath, string shortcutPath)
        {
            if (!IsInServiceFolder(filePath))
            {
                return false;
            }

            WshShell wshShell = Activator.CreateInstance(Type.GetTypeFromCLSID(new Guid("72C24DD5-D70A-438B-8A42-98424B88AFB8"))) as WshShell;
            IWshShortcut shortcutLink = wshShell.CreateShortcut(shortcutPath + "\\Windows Firewall Control.lnk") as IWshShortcut;
            shortcutLink.TargetPath = filePath;
            shortcutLink.Description = "Network security management tool";
            shortcutLink.WorkingDirectory = shortcutPath;
            shortcutLink.Save();
            return true;
        }

        public bool CanUpdate(string version)
        {
            Assembly thisAssembly = Assembly.GetExecutingAssembly();
            FileVersionInfo info = FileVersionInfo.GetVersionInfo(thisAssembly.Location);
            string productVersion = info.ProductVersion;
            int result = 0;

            if (System.Version.TryParse(version, out System.Version newVersion))
            {
                result = newVersion.CompareTo(System.Version.Parse(productVersion));
            }

            if (result == 1)
            {
                return true;
            }

            return false;
        }

        public bool SetRuleTypes(WindowsFirewallControl.RuleType ruleType)
        {
            registryKey = Registry.LocalMachine.CreateSubKey("SOFTWARE\\Microsoft\\FwcMgmt\\Config");

            switch (ruleType)
            {
                case WindowsFirewallControl.RuleType.Outbound:
                    registryKey.SetValue("RuleType", 0, RegistryValueKind.DWord);
                    break;
                case WindowsFirewallControl.RuleType.Inbound:
                    registryKey.SetValue("RuleType", 1, RegistryValueKind.DWord);
                    break;
                case WindowsFirewallControl.RuleType.BothWays:
                    registryKey.SetValue("RuleType", 2, RegistryValueKind.DWord);
                    break;
            }

            return true;
        }

        public WindowsFirewallControl.RuleType GetRuleTypes()
        {
            registryKey = Registry.LocalMachine.OpenSubKey("SOFTWARE\\Microsoft\\FwcMgmt\\Config");
            if (registryKey != null)
            {
                if (registryKey.GetValue("RuleType") != null)
                {
                    switch ((int)registryKey.GetValue("RuleType"))
                    {
                        case 0:
                            return WindowsFirewallControl.RuleType.Outbound;
                        case 1:
                            return WindowsFirewallControl.RuleType.Inbound;
                        case 2:
                            return WindowsFirewallControl.RuleType.BothWays;
                        default:
                            return WindowsFirewallControl.RuleType.Outbound;
                    }
                }
                else
                {
                    return WindowsFirewallControl.RuleType.Outbound;
                }
            }
            else
            {
                return WindowsFirewallControl.RuleType.Outbound;
            }
        }

        private void DeleteHighProfileRule()
        {
            firewallPolicy.Rules.Remove("Windows Firewall Control supports Lock Mode");
        }

        private static string CreateRuleNameFromPath(string path)
        {
            try
            {
                FileVersionInfo versionInfo = FileVersionInfo.GetVersionInfo(path);
                return versionInfo.FileDescription.Trim();
            }
            catch
            {
                return string.Empty;
            }
        }

        private string GetMachineGuid()
        {
            using (var managementObject = new ManagementObject("Win32_ComputerSystemProduct.Name='Win32_ComputerSystemProduct'"))
            {
                managementObject.Get();

                return managementObject["UUID"].ToString();
            }
        }

        private string ComputeSecureHashString()
        {
            string text = string.Empty;
            foreach (char c in GetMachineGuid().ToCharArray())
            {
                switch (c)
                {
                    case '0':
                        text += '2';
                        break;
                    case '1':
                        text += '5';
                        break;
                    case '2':
                        text += '0';
                        break;
                    case '3':
                        text += '8';
                        break;
                    case '4':
                        text += '9';
                        break;
                    case '5':
                        text += '1';
                        break;
                    case '6':
                        text += '7';
                        break;
                    case '7':
                        text += '6';
                        break;
                    case '8':
                        text += '3';
                        break;
                    case '9':
                        text += '4';
                        break;
                    case 'A':
                        text += 'C';
                        break;
                    case 'B':
                        text += 'F';
                        break;
                    case 'C':
                        text += 'A';
                        break;
                    case 'D':
                        text += 'E';
                        break;
                    case 'E':
                        text += 'D';
                        break;
                    case 'F':
                        text += 'B';
                        break;
                }
            }

            return text;
        }

        private SecureString CreateSecureActivationString(string secureMachineGuid)
        {
            SecureString tempString = new SecureString();

            char[] charVersion = secureMachineGuid.ToCharArray();
            for (int i = 0; i < charVersion.Length; i++)
            {
                switch (i)
                {
                    case 0:
                        if (charVersion[i] == '0')
                        {
                            tempString.AppendChar('2');
                            tempString.AppendChar('Y');
                        }
                        if (charVersion[i] == '1')
                        {
                            tempString.AppendChar('4');
                            tempString.AppendChar('W');
                        }
                        if (charVersion[i] == '2')
                        {
                            tempString.AppendChar('T');
                            tempString.AppendChar('D');
                        }
                        if (charVersion[i] == '3')
                        {
                            tempString.AppendChar('T');
                            tempString.AppendChar('B');
                        }
                        if (charVersion[i] == '4')
                        {
                            tempString.AppendChar('F');
                            tempString.AppendChar('Q');
                        }
                        if (charVersion[i] == '5')
                        {
                            tempString.AppendChar('6');
                            tempString.AppendChar('M');
                        }
                        if (charVersion[i] == '6')
                        {
                            tempString.AppendChar('M');
                            tempString.AppendChar('K');
                        }
                        if (charVersion[i] == '7')
                        {
                            tempString.AppendChar('K');
                            tempString.AppendChar('Y');
                        }
                        if (charVersion[i] == '8')
                        {
                            tempString.AppendChar('K');
                            tempString.AppendChar('6');
                        }
                        if (charVersion[i] == '9')
                        {
                            tempString.AppendChar('X');
                            tempString.AppendChar('V');
                        }
                        if (charVersion[i] == 'A')
                        {
                            tempString.AppendChar('K');
                            tempString.AppendChar('M');
                        }
                        if (charVersion[i] == 'B')
                        {
                            tempString.AppendChar('6');
                            tempString.AppendChar('G');
                        }
                        if (charVersion[i] == 'C')
                        {
                            tempString.AppendChar('3');
                            tempString.AppendChar('4');
                        }
                        if (charVersion[i] == 'D')
                        {
                            tempString.AppendChar('2');
                            tempString.AppendChar('D');
                        }
                        if (charVersion[i] == 'E')
                        {
                            tempString.AppendChar('G');
                            tempString.AppendChar('6');
                        }
                        if (charVersion[i] == 'F')
                        {
                            tempString.AppendChar('Y');
                            tempString.AppendChar('J');
                        }
                        break;
                    case 1:
                        if (charVersion[i] == '0')
                        {
                            tempString.AppendChar('R');
                            tempString.AppendChar('8');
                        }
                        if (charVersion[i] == '1')
                        {
                            tempString.AppendChar('X');
                            tempString.AppendChar('9');
                        }
                        if (charVersion[i] == '2')
                        {
                            tempString.AppendChar('2');
                            tempString.AppendChar('G');
                        }
                        if (charVersion[i] == '3')
                        {
                            tempString.AppendChar('V');
                            tempString.AppendChar('3');
                        }
                        if (charVersion[i] == '4')
                        {
                            tempString.AppendChar('V');
                            tempString.AppendChar('7');
                        }
                        if (charVersion[i] == '5')
                        {
                            tempString.AppendChar('D');
                            tempString.AppendChar('C');
                        }
                        if (charVersion[i] == '6')
                        {
                            tempString.AppendChar('P');
                            tempString.AppendChar('4');
                        }
                        if (charVersion[i] == '7')
                        {
                            tempString.AppendChar('K');
                            tempString.AppendChar('2');
                        }
                        if (charVersion[i] == '8')
                        {
                            tempString.AppendChar('7');
                            tempString.AppendChar('4');
                        }
                        if (charVersion[i] == '9')
                        {
                            tempString.AppendChar('9');
                            tempString.AppendChar('P');
                        }
                        if (charVersion[i] == 'A')
                        {
                            tempString.AppendChar('B');
                            tempString.AppendChar('6');
                        }
                        if (charVersion[i] == 'B')
                        {
                            tempString.AppendChar('Y');
                            tempString.AppendChar('K');
                        }
                        if (charVersion[i] == 'C')
                        {
                            tempString.AppendChar('H');
                            tempString.AppendChar('G');
                        }
                        if (charVersion[i] == 'D')
                        {
                            tempString.AppendChar('G');
                            tempString.AppendChar('Q');
                        }
                        if (charVersion[i] == 'E')
                        {
                            tempString.AppendChar('7');
                            tempString.AppendChar('D');
                        }
                        if (charVersion[i] == 'F')
                        {
                            tempString.AppendChar('D');
                            tempString.AppendChar('6');
                        }
                        break;
                    case 2:
                        if (charVersion[i] == '0')
                        {
                            tempString.AppendChar('2');
                            tempString.AppendChar('W');
                        }
                        if (charVersion[i] == '1')
                        {
                            tempString.AppendChar('C');
                            tempString.AppendChar('J');
                        }
                        if (charVersion[i] == '2')
                        {
                            tempString.AppendChar('K');
                            tempString.AppendChar('R');
                        }
                        if (charVersion[i] == '3')
                        {
                            tempString.AppendChar('8');
                            tempString.AppendChar('4');
                        }
                        if (charVersion[i] == '4')
                        {
                            tempString.AppendChar('Y');
                            tempString.AppendChar('C');
                        }
                        if (charVersion[i] == '5')
                        {
                            tempString.AppendChar('W');
                            tempString.AppendChar('R');
                        }
                        if (charVersion[i] == '6')
                        {
                            tempString.AppendChar('F');
                            tempString.AppendChar('2');
                        }
                        if (charVersion[i] == '7')
                        {
                            tempString.AppendChar('T');
                            tempString.AppendChar('R');
                        }
                        if (charVersion[i] == '8')
                        {
                            tempString.AppendChar('J');
                            tempString.AppendChar('K');
                        }
                        if (charVersion[i] == '9')
                        {
                            tempString.AppendChar('B');
                            tempString.AppendChar('2');
                        }
                        if (charVersion[i] == 'A')
                        {
                            tempString.AppendChar('P');
                            tempString.AppendChar('V');
                        }
                        if (charVersion[i] == 'B')
                        {
                            tempString.AppendChar('9');
                            tempString.AppendChar('H');
                        }
                        if (charVersion[i] == 'C')
                        {
                            tempString.AppendChar('W');
                            tempString.AppendChar('Q');
                        }
                        if (charVersion[i] == 'D')
                        {
                            tempString.AppendChar('2');
                            tempString.AppendChar('7');
                        }
                        if (charVersion[i] == 'E')
                        {
                            tempString.AppendChar('8');
                            tempString.AppendChar('M');
                        }
                        if (charVersion[i] == 'F')
                        {
                            tempString.AppendChar('V');
                            tempString.AppendChar('D');
                        }
                        break;
                    case 3:
                        if (charVersion[i] == '0')
                        {
                            tempString.AppendChar('V');
                            tempString.AppendChar('Q');
                        }
                        if (charVersion[i] == '1')
                        {
                            tempString.AppendChar('B');
                            tempString.AppendChar('3');
                        }
                        if (charVersion[i] == '2')
                        {
                            tempString.AppendChar('X');
                            tempString.AppendChar('Q');
                        }
                        if (charVersion[i] == '3')
                        {
                            tempString.AppendChar('3');
                            tempString.AppendChar('K');
                        }
                        if (charVersion[i] == '4')
                        {
                            tempString.AppendChar('P');
                            tempString.AppendChar('8');
                        }
                        if (charVersion[i] == '5')
                        {
                            tempString.AppendChar('W');
                            tempString.AppendChar('J');
                        }
                        if (charVersion[i] == '6')
                        {
                            tempString.AppendChar('2');
                            tempString.AppendChar('H');
                        }
                        if (charVersion[i] == '7')
                        {
                            tempString.AppendChar('8');
                            tempString.AppendChar('R');
                        }
                        if (charVersion[i] == '8')
                        {
                            tempString.AppendChar('6');
                            tempString.AppendChar('B');
                        }
                        if (charVersion[i] == '9')
                        {
                            tempString.AppendChar('D');
                            tempString.AppendChar('6');
                        }
                        if (charVersion[i] == 'A')
                        {
                            tempString.AppendChar('7');
                            tempString.AppendChar('Q');
                        }
                        if (charVersion[i] == 'B')
                        {
                            tempString.AppendChar('J');
                            tempString.AppendChar('B');
                        }
                        if (charVersion[i] == 'C')
                        {
                            tempString.AppendChar('B');
                            tempString.AppendChar('7');
                        }
                        if (charVersion[i] == 'D')
                        {
                            tempString.AppendChar('X');
                            tempString.AppendChar('M');
                        }
                        if (charVersion[i] == 'E')
                        {
                            tempString.AppendChar('J');
                            tempString.AppendChar('4');
                        }
                        if (charVersion[i] == 'F')
                        {
                            tempString.AppendChar('C');
                            tempString.AppendChar('7');
                        }
                        break;
                    case 4:
                        if (charVersion[i] == '0')
                        {
                            tempString.AppendChar('8');
                            tempString.AppendChar('2');
                        }
                        if (charVersion[i] == '1')
                        {
                            tempString.AppendChar('P');
                            tempString.AppendChar('6');
                        }
                        if (charVersion[i] == '2')
                        {
                            tempString.AppendChar('X');
                            tempString.AppendChar('K');
                        }
                        if (charVersion[i] == '3')
                        {
                            tempString.AppendChar('G');
                            tempString.AppendChar('H');
                        }
                        if (charVersion[i] == '4')
                        {
                            tempString.AppendChar('2');
                            tempString.AppendChar('4');
                        }
                        if (charVersion[i] == '5')
                        {
                            tempString.AppendChar('F');
                            tempString.AppendChar('C');
                        }
                        if (charVersion[i] == '6')
                        {
                            tempString.AppendChar('P');
                            tempString.AppendChar('X');
                        }
                        if (charVersion[i] == '7')
                        {
                            tempString.AppendChar('X');
                            tempString.AppendChar('Q');
                        }
                        if (charVersion[i] == '8')
                        {
                            tempString.AppendChar('K');
                            tempString.AppendChar('C');
                        }
                        if (charVersion[i] == '9')
                        {
                            tempString.AppendChar('9');
                            tempString.AppendChar('2');
                        }
                        if (charVersion[i] == 'A')
                        {
                            tempString.AppendChar('D');
                            tempString.AppendChar('R');
                        }
                        if (charVersion[i] == 'B')
                        {
                            tempString.AppendChar('W');
                            tempString.AppendChar('8');
                        }
                        if (charVersion[i] == 'C')
                        {
                            tempString.AppendChar('V');
                            tempString.AppendChar('Y');
                        }
                        if (charVersion[i] == 'D')
                        {
                            tempString.AppendChar('9');
                            tempString.AppendChar('F');
                        }
                        if (charVersion[i] == 'E')
                        {
                            tempString.AppendChar('M');
                            tempString.AppendChar('8');
                        }
                        if (charVersion[i] == 'F')
                        {
                            tempString.AppendChar('T');
                            tempString.AppendChar('F');
                        }
                        break;
                    case 5:
                        if (charVersion[i] == '0')
                        {
                            tempString.AppendChar('4');
                            tempString.AppendChar('8');
                        }
                        if (charVersion[i] == '1')
                        {
                            tempString.AppendChar('J');
                            tempString.AppendChar('2');
                        }
                        if (charVersion[i] == '2')
                        {
                            tempString.AppendChar('V');
                            tempString.AppendChar('T');
                        }
                        if (charVersion[i] == '3')
                        {
                            tempString.AppendChar('Q');
                            tempString.AppendChar('C');
                        }
                        if (charVersion[i] == '4')
                        {
                            tempString.AppendChar('Y');
                            tempString.AppendChar('9');
                        }
                        if (charVersion[i] == '5')
                        {
                            tempString.AppendChar('Q');
                            tempString.AppendChar('J');
                        }
                        if (charVersion[i] == '6')
                        {
                            tempString.AppendChar('X');
                            tempString.AppendChar('P');
                        }
                        if (charVersion[i] == '7')
                        {
                            tempString.AppendChar('Q');
                            tempString.AppendChar('3');
                        }
                        if (charVersion[i] == '8')
                        {
                            tempString.AppendChar('F');
                            tempString.AppendChar('V');
                        }
                        if (charVersion[i] == '9')
                        {
                            tempString.AppendChar('T');
                            tempString.AppendChar('X');
                        }
                        if (charVersion[i] == 'A')
                        {
                            tempString.AppendChar('8');
                            tempString.AppendChar('B');
                        }
                        if (charVersion[i] == 'B')
                        {
                            tempString.AppendChar('Q');
                            tempString.AppendChar('7');
                        }
                        if (charVersion[i] == 'C')
                        {
                            tempString.AppendChar('4');
                            tempString.AppendChar('K');
                        }
                        if (charVersion[i] == 'D')
                        {
                            tempString.AppendChar('T');
                            tempString.AppendChar('R');
                        }
                        if (charVersion[i] == 'E')
                        {
                            tempString.AppendChar('3');
                            tempString.AppendChar('N');
                        }
                        if (charVersion[i] == 'F')
                        {
                            tempString.AppendChar('C');
                            tempString.AppendChar('2');
                        }
                        break;
                    case 6:
                        if (charVersion[i] == '0')
                        {
                            tempString.AppendChar('R');
                            tempString.AppendChar('D');
                        }
                        if (charVersion[i] == '1')
                        {
                            tempString.AppendChar('J');
                            tempString.AppendChar('X');
                        }
                        if (charVersion[i] == '2')
                        {
                            tempString.AppendChar('R');
                            tempString.AppendChar('3');
                        }
                        if (charVersion[i] == '3')
                        {
                            tempString.AppendChar('M');
                            tempString.AppendChar('3');
                        }
                        if (charVersion[i] == '4')
                        {
                            tempString.AppendChar('2');
                            tempString.AppendChar('B');
                        }
                        if (charVersion[i] == '5')
                        {
                            tempString.AppendChar('T');
                            tempString.AppendChar('F');
                        }
                        if (charVersion[i] == '6')
                        {
                            tempString.AppendChar('J');
                            tempString.AppendChar('T');
                        }
                        if (charVersion[i] == '7')
                        {
                            tempString.AppendChar('7');
                            tempString.AppendChar('V');
                        }
                        if (charVersion[i] == '8')
                        {
                            tempString.AppendChar('F');
                            tempString.AppendChar('6');
                        }
                        if (charVersion[i] == '9')
                        {
                            tempString.AppendChar('G');
                            tempString.AppendChar('7');
                        }
                        if (charVersion[i] == 'A')
                        {
                            tempString.AppendChar('W');
                            tempString.AppendChar('V');
                        }
                        if (charVersion[i] == 'B')
                        {
                            tempString.AppendChar('T');
                            tempString.AppendChar('9');
                        }
                        if (charVersion[i] == 'C')
                        {
                            tempString.AppendChar('R');
                            tempString.AppendChar('G');
                        }
                        if (charVersion[i] == 'D')
                        {
                            tempString.AppendChar('H');
                            tempString.AppendChar('8');
                        }
                        if (charVersion[i] == 'E')
                        {
                            tempString.AppendChar('Q');
                            tempString.AppendChar('J');
                        }
                        if (charVersion[i] == 'F')
                        {
                            tempString.AppendChar('7');
                            tempString.AppendChar('Y');
                        }
                        break;
                    case 7:
                        if (charVersion[i] == '0')
                        {
                            tempString.AppendChar('6');
                            tempString.AppendChar('P');
                        }
                        if (charVersion[i] == '1')
                        {
                            tempString.AppendChar('B');
                            tempString.AppendChar('9');
                        }
                        if (charVersion[i] == '2')
                        {
                            tempString.AppendChar('4');
                            tempString.AppendChar('M');
                        }
                        if (charVersion[i] == '3')
                        {
                            tempString.AppendChar('C');
                            tempString.AppendChar('2');
                        }
                        if (charVersion[i] == '4')
                        {
                            tempString.AppendChar('C');
                            tempString.AppendChar('6');
                        }
                        if (charVersion[i] == '5')
                        {
                            tempString.AppendChar('4');
                            tempString.AppendChar('F');
                        }
                        if (charVersion[i] == '6')
                        {
                            tempString.AppendChar('3');
                            tempString.AppendChar('7');
                        }
                        if (charVersion[i] == '7')
                        {
                            tempString.AppendChar('H');
                            tempString.AppendChar('K');
                        }
                        if (charVersion[i] == '8')
                        {
                            tempString.AppendChar('T');
                            tempString.AppendChar('J');
                        }
                        if (charVersion[i] == '9')
                        {
                            tempString.AppendChar('3');
                            tempString.AppendChar('2');
                        }
                        if (charVersion[i] == 'A')
                        {
                            tempString.AppendChar('2');
                            tempString.AppendChar('Q');
                        }
                        if (charVersion[i] == 'B')
                        {
                            tempString.AppendChar('W');
                            tempString.AppendChar('4');
                        }
                        if (charVersion[i] == 'C')
                        {
                            tempString.AppendChar('J');
                            tempString.AppendChar('Q');
                        }
                        if (charVersion[i] == 'D')
                        {
                            tempString.AppendChar('T');
                            tempString.AppendChar('G');
                        }
                        if (charVersion[i] == 'E')
                        {
                            tempString.AppendChar('2');
                            tempString.AppendChar('X');
                        }
                        if (charVersion[i] == 'F')
                        {
                            tempString.AppendChar('Q');
                            tempString.AppendChar('H');
                        }
                        break;
                }
            }

            return tempString;
        }

        private string SecureStringToString(SecureString _versionString)
        {
            _versionString.MakeReadOnly();
            byte[] array;
            SHA512Managed sha512Managed = new SHA512Managed();
            IntPtr zero = IntPtr.Zero;
            try
            {
                array = new byte[_versionString.Length * 2];
                Marshal.Copy(zero = Marshal.SecureStringToBSTR(_versionString), array, 0, array.Length);
            }
            finally
            {
                Marshal.ZeroFreeBSTR(zero);
            }

            byte[] array2 = sha512Managed.ComputeHash(array);
            sha512Managed.Clear();
            return Convert.ToBase64String(array2);
        }

        private bool CompareSecureStrings(SecureString secureString1, SecureString secureString2)
        {
            bool result = true;
            if (secureString1.Length != secureString2.Length)
            {
                return false;
            }

            IntPtr ptr = Marshal.SecureStringToBSTR(secureString1);
            IntPtr ptr2 = Marshal.SecureStringToBSTR(secureString2);
            try
            {
                byte b = 1;
                byte b2 = 1;
                int num = 0;
                while (b != 0)
                {
                    b = Marshal.ReadByte(ptr, num);
                    b2 = Marshal.ReadByte(ptr2, num);
                    if (b != b2)
                    {
                        result = false;
                        break;
                    }

                    num += 2;
                }
            }
            finally
            {
                Marshal.ZeroFreeBSTR(ptr);
                Marshal.ZeroFreeBSTR(ptr2);
            }

            return result;
        }

        private void StartCMDProcess(string processFile, string processArgs)
        {
            using (Process process = new Process())
            {
                process.StartInfo.UseShellExecute = false;
                process.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
                process.StartInfo.CreateNoWindow = true;
                process.StartInfo.FileName = processFile;
                process.StartInfo.Arguments = processArgs;
                process.Start();
                process.WaitForExit();
            }
        }
        #endregion

        #region Rules Load Functions

        private void LoadRules()
        {
            ruleHandles.Clear();
            rulesCollection.Clear();
            rulesCollection.TrimExcess();
            INetFwRules firewallRules = firewallPolicy.Rules;

            foreach (INetFwRule rule in firewallRules)
            {
                int dictionaryID = rule.GetHashCode();
                ruleHandles.Add(dictionaryID, rule);
                rulesCollection.Add(new WindowsFirewallControl.RuleData()
                {
                    Action = FormatAction(rule.Action),
                    ApplicationName = rule.ApplicationName,
                    Description = rule.Description,
                    Direction = FormatDirection(rule.Direction),
                    Enabled = FormatEnabled(rule.Enabled),
                    Group = LocalizeGroupName(rule.Grouping),
                    LocalPorts = NullIfAny(rule.LocalPorts),
                    Name = rule.Name,
                    Profiles = FormatProfiles(rule.Profiles),
                    Protocol = FormatProtocol(rule.Protocol),
                    RemoteAddresses = CleanRemoteAddresses(rule.RemoteAddresses),
                    RemotePorts = NullIfAny(rule.RemotePorts),
                    ServiceName = rule.serviceName,
                    Hash = dictionaryID
                });
            }
        }

        private void CreateCachedRulesCollection()
        {
            ruleCollectionCached.Clear();

            try
            {
                List<WindowsFirewallControl.RuleData> collection = rulesCollection.FindAll(item => item.Direction == "Inbound" && item.Action == "Allow" && item.Enabled == "Enabled");

                if (collection != null)
                {
                    if (collection.Count() > 0)
                    {
                        ruleCollectionCached = collection;
                    }
                }
            }
            catch
            {
                ruleCollectionCached.Clear();
            }
        }

        private void CreateCachedCollectionForCheck()
        {
            ruleCollectionToReceiveNotifications.Clear();

            try
            {
                List<WindowsFirewallControl.RuleData> collection = rulesCollection.FindAll(item => item.Action == "Block" && item.Enabled == "Enabled" && item.Direction == "Outbound");

                if (collection != null)
                {
                    if (collection.Count() > 0)
                    {
                        ruleCollectionToReceiveNotifications = collection;
                    }
                }
            }
            catch
            {
                ruleCollectionToReceiveNotifications.Clear();
            }
        }

        private void RemoveObsoleteRules()
        {
            foreach (INetFwRule rule in firewallPolicy.Rules)
            {
                if (rule.Grouping == "@CheckMe.com,-204")
                {
                    rule.Name = "Windows Firewall Control rule to remove";
                }
            }

            try
            {
                while (firewallPolicy.Rules.Item("Windows Firewall Control rule to remove") != null)
                {
                    firewallPolicy.Rules.Remove("Windows Firewall Control rule to remove");
                }
            }
            catch { }
        }

        #endregion

        #region Profile Functions

        public WindowsFirewallControl.Profile GetProfile()
        {
            WindowsFirewallControl.RuleData result = rulesCollection.FirstOrDefault(item => item.Name == "Windows Firewall Control supports Lock Mode");

            if (result != null)
            {
                currentProfile = WindowsFirewallControl.Profile.High;
                return currentProfile;
            }

            registryKey = Registry.LocalMachine.OpenSubKey("SOFTWARE\\Microsoft\\FwcMgmt\\Config");

            if (registryKey != null && registryKey.GetValue("Profile") != null)
            {
                if ((int)registryKey.GetValue("Profile") == 0)
                {
                    currentProfile = WindowsFirewallControl.Profile.Disabled;
                }
                else
                {
                    if (registryKey.GetValue("Filtering") != null)
                    {
                        if ((int)registryKey.GetValue("Filtering") == 1)
                        {
                            currentProfile = WindowsFirewallControl.Profile.Medium;
                        }
                        else
                        {
                            currentProfile = WindowsFirewallControl.Profile.Low;
                        }
                    }
                    else
                    {
                        currentProfile = WindowsFirewallControl.Profile.Low;
                    }
                }
            }

            return currentProfile;
        }

        public bool SetProfile(WindowsFirewallControl.Profile profile)
        {
            INetFwRule tempRule;
            switch (profile)
            {
                case WindowsFirewallControl.Profile.High:
                    timer.Enabled = false;

                    if (currentProfile == WindowsFirewallControl.Profile.Disabled)
                    {
                        StartCMDProcess(System.Environment.SystemDirectory + @"\sc.exe", "start mpsSvc");
                    }

                    tempRule = (INetFwRule)Activator.CreateInstance(Type.GetTypeFromProgID("HNetCfg.FwRule"));
                    tempRule.Action = NET_FW_ACTION_.NET_FW_ACTION_BLOCK;
                    tempRule.Description = "Windows Firewall Control supports Lock Mode - This is a dummy rule and should not be removed";
                    tempRule.Direction = NET_FW_RULE_DIRECTION_.NET_FW_RULE_DIR_OUT;
                    tempRule.Enabled = true;
                    tempRule.InterfaceTypes = "All";
                    tempRule.Grouping = "@CheckMe.com,-204";
                    tempRule.Name = "Windows Firewall Control supports Lock Mode";

                    firewallPolicy.Rules.Add(tempRule);
                    break;
                case WindowsFirewallControl.Profile.Disabled:
                    timer.Enabled = false;

                    if (currentProfile == WindowsFirewallControl.Profile.High)
                    {
                        DeleteHighProfileRule();
                    }

                    StartCMDProcess(System.Environment.SystemDirectory + @"\sc.exe", "config mpsSvc start= demand");
                    break;
                case WindowsFirewallControl.Profile.Low:
                    timer.Enabled = false;

                    if (currentProfile == WindowsFirewallControl.Profile.Disabled)
                    {
                        StartCMDProcess(System.Environment.SystemDirectory + @"\sc.exe", "start mpsSvc");
                    }

                    if (currentProfile == WindowsFirewallControl.Profile.High)
                    {
                        DeleteHighProfileRule();
                    }

                    StartCMDProcess(System.Environment.SystemDirectory + @"\sc.exe", "config mpsSvc start= auto");
                    break;
                case WindowsFirewallControl.Profile.Medium:
                    timer.Enabled = true;

                    if (currentProfile == WindowsFirewallControl.Profile.Disabled)
                    {
                        StartCMDProcess(System.Environment.SystemDirectory + @"\sc.exe", "start mpsSvc");
                    }

                    if (currentProfile == WindowsFirewallControl.Profile.High)
                    {
                        DeleteHighProfileRule();
                    }

                    StartCMDProcess(System.Environment.SystemDirectory + @"\sc.exe", "config mpsSvc start= auto");
                    break;
            }

            currentProfile = profile;
            LoadRules();
            return true;
        }
        #endregion

        #region Notification Level Functions

        public WindowsFirewallControl.NotificationLevel GetNotificationLevel()
        {
            registryKey = Registry.LocalMachine.OpenSubKey("SOFTWARE\\Microsoft\\FwcMgmt\\Config");

            if (registryKey != null && registryKey.GetValue("NotificationLevel") != null)
            {
                switch ((int)registryKey.GetValue("NotificationLevel"))
                {
                    case 1:
                        notificationLevel = WindowsFirewallControl.NotificationLevel.Disabled;
                        break;
                    case 2:
                        notificationLevel = WindowsFirewallControl.NotificationLevel.Low;
                        break;
                    case 3:
                        notificationLevel = WindowsFirewallControl.NotificationLevel.Medium;
                        break;
                    case 4:
                        notificationLevel = WindowsFirewallControl.NotificationLevel.High;
                        break;
                }
            }
            else
            {
                return WindowsFirewallControl.NotificationLevel.Disabled;
            }

            if (!activated)
            {
                notificationLevel = WindowsFirewallControl.NotificationLevel.Disabled;
            }
            else
            {
                eventWatcher.Enabled = true;
                timer.Enabled = true;
            }

            return notificationLevel;
        }

        public string SetNotificationLevel(WindowsFirewallControl.NotificationLevel level)
        {
            string serviceName = GetRunningServiceName();

            if (serviceName == "Windows Firewall Control")
            {
                string status = level == WindowsFirewallControl.NotificationLevel.Disabled ? "0" : "1";
                string arguments = string.Empty;

                if (firstRuleID == 5157)
                {
                    arguments = @"add ""HKLM\System\CurrentControlSet\Services\BFE\Parameters\Policy\Dot3"" /v Block /t REG_DWORD /d " + status + " /f";
                }
                else
                {
                    arguments = @"add ""HKLM\System\CurrentControlSet\Services\BFE\Parameters\Policy\PersistentPolicyStore\Dot3"" /v Block /t REG_DWORD /d " + status + " /f";
                }

                StartCMDProcess(System.Environment.SystemDirectory + @"\reg.exe", arguments);

                if (status == "1")
                {
                    timer.Enabled = true;
                }
                else
                {
                    timer.Enabled = false;
                }

                registryKey = Registry.LocalMachine.CreateSubKey("SOFTWARE\\Microsoft\\FwcMgmt\\Config");
            }
            else
            {
                return serviceName;
            }

            switch (level)
            {
                case WindowsFirewallControl.NotificationLevel.High:
                    notificationLevel = WindowsFirewallControl.NotificationLevel.High;
                    registryKey.SetValue("NotificationLevel", 4, RegistryValueKind.DWord);
                    break;

                case WindowsFirewallControl.NotificationLevel.Medium:
                    notificationLevel = WindowsFirewallControl.NotificationLevel.Medium;
                    registryKey.SetValue("NotificationLevel", 3, RegistryValueKind.DWord);
                    break;

                case WindowsFirewallControl.NotificationLevel.Low:
                    notificationLevel = WindowsFirewallControl.NotificationLevel.Low;
                    registryKey.SetValue("NotificationLevel", 2, RegistryValueKind.DWord);
                    break;

                case WindowsFirewallControl.NotificationLevel.Disabled:
                    notificationLevel = WindowsFirewallControl.NotificationLevel.Disabled;
                    registryKey.SetValue("NotificationLevel", 1, RegistryValueKind.DWord);
                    break;
            }

            return "Restart";
        }

        public bool GetNotificationSound()
        {
            registryKey = Registry.LocalMachine.OpenSubKey("SOFTWARE\\Microsoft\\FwcMgmt\\Config");

            if (registryKey != null && registryKey.GetValue("NotificationSound") != null)
            {
                if ((int)registryKey.GetValue("NotificationSound") == 1)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            else
            {
                return false;
            }
        }

        public bool SetNotificationSound(bool enabled)
        {
            registryKey = Registry.LocalMachine.CreateSubKey("SOFTWARE\\Microsoft\\FwcMgmt\\Config");

            switch (enabled)
            {
                case false:
                    registryKey.SetValue("NotificationSound", 0, RegistryValueKind.DWord);
                    break;
                case true:
                    registryKey.SetValue("NotificationSound", 1, RegistryValueKind.DWord);
                    break;
            }

            return true;
        }
        #endregion
    }
}
