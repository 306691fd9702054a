using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Windows;
using IXVEVO.SecurityDashboard.Host.Services;
using IXVEVO.Honeycomb.Sdk.Win10.Logging.Hosts;
using Stylet;
using IXVEVO.SecurityDashboard.Host.UI.Resources;
using IXVEVO.Honeycomb.Sdk.Win10.Identifiers;
using IXVEVO.SecurityDashboard.Host.Services.Messages;
using IXVEVO.Honeycomb.Sdk.Win10.Messaging.InProcess;
using IXVEVO.SecurityDashboard.Sdk.Modules;
using IXVEVO.SecurityDashboard.Host.Services.Registry;
using IXVEVO.SecurityDashboard.Sdk.Services.Types.Registry;
using IXVEVO.Honeycomb.Sdk.Win10.Modules;
using System.Collections.Immutable;
using System.Security.Principal;
using IXVEVO.SecurityDashboard.Sdk.Services.Registry;
using IXVEVO.SecurityDashboard.Sdk.Services;

namespace IXVEVO.SecurityDashboard.Host.UI.Views.ChildWindow
{
    public class AboutViewModel : Screen
    {
        private readonly IHostLogger _hostLogger;
        private readonly IModuleLoader _moduleLoader;
        private readonly IMessageQueue _messageQueue;
        private readonly IModuleDisplayOrder _moduleDisplayOrder;
        private readonly ISuiteDisplayNameProvider _suiteDisplayNameProvider;
        /// <summary>
        /// Created on each activation and disposed on deactivation, so the message handler runs
        /// only while the screen is active.
        /// </summary>
        private MessageQueueSubscriber _messageQueueSubscriber;
        private readonly IRegistryServiceLocal _registryServiceLocal;
        private string _computerID;

        public BindableCollection<ModuleDisplayInfo> ModuleDisplayInfos
        {
            get { return _moduleDisplayInfos; }
            set { SetAndNotify(ref _moduleDisplayInfos, value); }
        }

        public ApplicationDisplayInfo AppDisplayInfo
        {
            get { return _appDisplayInfo; }
            set { SetAndNotify(ref _appDisplayInfo, value); }
        }

        public string ComputerID
        {
            get { return _computerID; }
            protected set { SetAndNotify(ref _computerID, value); }
        }

        /// <summary>
        /// Registry value name read under the LocalMachine key path by GetComputerID.
        /// </summary>
        private readonly string _computerID_registryKey = "BMS.OEMFingerprint";

        private BindableCollection<ModuleDisplayInfo> _moduleDisplayInfos;
        private ApplicationDisplayInfo _appDisplayInfo;

        public AboutViewModel(IHostLogger hostLogger, IModuleLoader moduleLoader, IMessageQueue messageQueue, IRegistryServiceLocal registryServiceLocal, IModuleDisplayOrder moduleDisplayOrder, ISuiteDisplayNameProvider suiteDisplayNameProvider)
        {
            _hostLogger = hostLogger;
            _moduleLoader = moduleLoader;
            _messageQueue = messageQueue;
            _registryServiceLocal = registryServiceLocal;
            _moduleDisplayOrder = moduleDisplayOrder;
            _suiteDisplayNameProvider = suiteDisplayNameProvider;
        }

        protected override void OnActivate()
        {
            ComputerID = GetComputerID();

            var assembly = Assembly.GetExecutingAssembly();
            var info = FileVersionInfo.GetVersionInfo(assembly.Location);

            // A new collection is assigned rather than mutating the old one, so SetAndNotify
            // raises one property change and the view rebinds.
            ModuleDisplayInfos = new BindableCollection<ModuleDisplayInfo>(GetModulesToDisplay());

            AppDisplayInfo = new ApplicationDisplayInfo
            {
                Title = _suiteDisplayNameProvider.SuiteDisplayName ?? Strings.Title,
                Version = info.FileVersion,
                Copyright = info.LegalCopyright
            };

            // The subscription starts after the initial list is built, so later state changes
            // replace that list through HandleStateChange.
            _messageQueueSubscriber = new MessageQueueSubscriber(_messageQueue)
                .Subscribe<ModuleStateChangeMessage>(ModuleStateChangeMessage.MessageTypeId, HandleStateChange);
        }

        protected override void OnDeactivate()
        {
            // The null check covers deactivation when OnActivate never created a subscriber.
            _messageQueueSubscriber?.Dispose();
        }

        private IList<ModuleDisplayInfo> GetModulesToDisplay()
        {

            // Keeps only UI modules. Modules that carry a state are kept only when Enabled, and
            // all others pass. The result is sorted by display rank, and OrderBy is stable, so
            // equal ranks keep loader order.
            var modules = _moduleLoader
                .GetLoadedModules()
                .Where(x => x is IUiModule)
                .Where(x => x is not IStateModule stateful || stateful.State == ModuleState.Enabled)
                .OrderBy(x => _moduleDisplayOrder.GetDisplayOrderRank(x.SdkIdentifier))
                .ToImmutableList();

            var list = new List<ModuleDisplayInfo>();

            foreach (var item in modules)
            {
                Assembly assembly = null;
                FileVersionInfo fileVersionInfo = null;

                try
                {
                    // A failure here is logged at debug level and leaves assembly null, which
                    // makes the check below skip the module.
                    assembly = Assembly.GetAssembly(item.GetType());
                }
                catch (ArgumentNullException e)
                {
                    _hostLogger.Debug($"Module assembly was not able to be found in AboutViewModel: {e.Message}");
                }

                try
                {
                    // A missing assembly file is logged and leaves fileVersionInfo null, so the
                    // module is skipped. The version info itself is used only for this presence
                    // check.
                    fileVersionInfo = FileVersionInfo.GetVersionInfo(assembly?.Location);
                }
                catch (FileNotFoundException e)
                {
                    _hostLogger.Debug($"Assembly file version information was not found in AboutViewModel: {e.Message}");
                }

                if (assembly != null && fileVersionInfo != null)
                {
                    // Only configurable modules supply a Title, so any other module is left off
                    // the list even when its files resolve.
                    if (item is IConfigurableModule instance)
                    {
                        var moduleVersion = item.Version.ToString();
                        var moduleInfo = new ModuleDisplayInfo
                        {
                            Title = instance.Title,
                            ModuleVersion = moduleVersion,
                            DisplayVersion = item is IHaveDisplayVersion versionModule ? versionModule.DisplayVersion : moduleVersion,
                            AboutText = item is IHaveAboutText detailsModule ? detailsModule.AboutText : string.Empty,
                        };

                        list.Add(moduleInfo);
                    }
                }
            }

            return list;
        }

        private string GetComputerID()
        {
            // Starts empty, so a failed registry read falls through to the resource default in
            // ProcessFingerprintString.
            var computerID = string.Empty;
            try
            {
                computerID = (string)_registryServiceLocal.GetValue(KeyPathValidation.ToGetString(KeyPath.LocalMachine), _computerID_registryKey, string.Empty);
            }
            catch (Exception e)
            {
                _hostLogger.Debug(e, "Unable to get Fingerprint in AboutViewModel - using the default value of ({Default})", string.Empty);
            }

            return ProcessFingerprintString(computerID);
        }

        /// <summary>
        /// Takes the first 16 characters in groups of four and drops the rest. For example,
        /// "0123456789ABCDEFXY" becomes "0123-4567-89AB-CDEF". Anything shorter than 16 characters
        /// yields Strings.ComputerID_DefaultValue.
        /// </summary>
        private static string ProcessFingerprintString(string fingerprint)
        {
            var result = Strings.ComputerID_DefaultValue;
            if (fingerprint.Length >= 16)
            {
                result = fingerprint.Substring(0, 4)
                    + "-"
                    + fingerprint.Substring(4, 4)
                    + "-"
                    + fingerprint.Substring(8, 4)
                    + "-"
                    + fingerprint.Substring(12, 4);
            }

            return result;
        }

        private void HandleStateChange(ModuleStateChangeMessage message)
        {
            // update the list of modules on the About screen
            ModuleDisplayInfos = new BindableCollection<ModuleDisplayInfo>(GetModulesToDisplay());
        }

        public void CopyToClipboard()
        {
            var builder = new StringBuilder();

            builder.AppendLine($"{AppDisplayInfo.Title} {AppDisplayInfo.Version}");
            builder.AppendLine();
            builder.AppendLine(AppDisplayInfo.Copyright);
            builder.AppendLine();
            builder.AppendLine("Computer ID: " + ComputerID);
            builder.AppendLine();

            foreach (var item in ModuleDisplayInfos)
            {
                builder.AppendLine($"{item.Title} {item.DisplayVersion} (module version {item.ModuleVersion})");

                if (!string.IsNullOrEmpty(item.AboutText))
                {
                    const int MaxAboutTextLength = 1024;
                    var aboutText = item.AboutText;

                    // About text over 1024 characters is cut. For example, 1500 characters become
                    // the first 1024 plus "...".
                    if (aboutText.Length > MaxAboutTextLength)
                    {
                        aboutText = aboutText.Substring(0, MaxAboutTextLength) + "...";
                    }

                    // Splits only on Environment.NewLine, drops empty lines, and tab-indents each
                    // trimmed line. Line breaks of another style stay inside a single line.
                    foreach (var detailsLine in aboutText.Split(new[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries))
                    {
                        builder.AppendLine("\t" + detailsLine.Trim());
                    }
                }

                builder.AppendLine();
            }

            // Invariant culture keeps the timestamp format the same whatever the user's locale.
            builder.AppendLine(DateTime.Now.ToString(CultureInfo.InvariantCulture));

            Clipboard.SetText(builder.ToString());
        }
    }
}
