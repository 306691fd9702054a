using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using IXVEVO.Honeycomb.Sdk.Win10.Common;
using IXVEVO.Honeycomb.Sdk.Win10.Identifiers;
using IXVEVO.Honeycomb.Sdk.Win10.Logging;
using IXVEVO.Honeycomb.Sdk.Win10.Messaging.InProcess;
using IXVEVO.SecurityDashboard.Host.Services.AgentUpload;
using IXVEVO.SecurityDashboard.Host.Services.LogCollection;
using IXVEVO.SecurityDashboard.Host.Services.Registry;
using IXVEVO.SecurityDashboard.Host.UI.ChildWindow;
using IXVEVO.SecurityDashboard.Host.UI.Resources;
using IXVEVO.SecurityDashboard.Host.UI.Views.ChildWindow;
using IXVEVO.SecurityDashboard.Sdk.Modules;
using IXVEVO.SecurityDashboard.Sdk.Services;
using IXVEVO.SecurityDashboard.Sdk.Services.Registry;
using IXVEVO.SecurityDashboard.Sdk.Services.Types.Registry;
using IXVEVO.SecurityDashboard.Sdk.UI.ChildWindow;
using IXVEVO.SecurityDashboard.SystemInterfaces.Registry;
using Microsoft.Win32;
using Stylet;
using IModuleLoader = IXVEVO.SecurityDashboard.Host.Services.IModuleLoader;
using KeyPath = IXVEVO.SecurityDashboard.Sdk.Services.Types.Registry.KeyPath;

namespace IXVEVO.SecurityDashboard.Host.UI.Views.HostWindow
{
    /// <summary>
    /// Support tools settings page. The sections shown are decided by _sectionsVisibility, which is
    /// recomputed on activation and in IsEmpty.
    /// </summary>
    public class SettingsSupportToolsViewModel : Screen, INeoSettingPage
    {
        private readonly IAgentUpload _agentUpload;
        private readonly IMessageQueue _messageQueue;
        private readonly ILogCollection _logCollection;
        private readonly IRegistry _registry;
        private readonly IRegistryServiceLocal _registryServiceLocal;
        private readonly IHostChildWindowManager _childWindowManager;
        private readonly IModuleLoader _moduleLoader;
        private readonly ILogger _logger;
        private readonly ISuiteFeatureProvider _suiteFeatureProvider;

        private static string SaveReportRegistryValueName => "SaveReportLocation";

        private string _sendReportDescription = "";
        private bool _isSendReportEnabled = true;
        private string _sendReportOutcomeMessage = "";
        private string _sendReportOutcomeIcon = "";
        private string _sendReportOutcomeIconName = "";
        private bool _isSaveReportEnabled = true;
        private string _saveReportOutcomeMessage = "";
        private string _saveReportOutcomeIcon = "";
        private string _saveReportOutcomeIconName = "";
        private string _saveReportLocation = "";
        private bool _isClearLogsEnabled = true;
        private string _clearLogsOutcomeMessage = "";
        private string _clearLogsOutcomeIcon = "";
        private string _clearLogsOutcomeIconName = "";

        /// <summary>
        /// This is a dictionary of the different sections and whether they're active for convenience
        /// note this is dependant so if we add or remove a section we need to update the dictionary
        /// Setup in the constructor and updated during the OnActivate()
        /// </summary>
        private readonly IDictionary<Sections, bool> _sectionsVisibility = new Dictionary<Sections, bool>
        {
            { Sections.Logging, false },
            { Sections.SendReport, false },
            { Sections.SaveReport, false },
            { Sections.ClearLogs, false },
        };

        /// <summary>
        /// LoggingModules always holds exactly this one parent. OnActivate and
        /// ShowLoggingDetailText call Single(), which throws if the collection ever holds a second
        /// item.
        /// </summary>
        public SettingsSupportToolsViewModel(IAgentUpload agentUpload, IHostChildWindowManager childWindowManager, IMessageQueue messageQueue, ILogCollection logCollection, IRegistry registry, IRegistryServiceLocal registryServiceLocal, IModuleLoader moduleLoader, ILogger logger, ISuiteFeatureProvider suiteFeatureProvider)
        {
            _agentUpload = agentUpload;
            _childWindowManager = childWindowManager;
            _messageQueue = messageQueue;
            _logCollection = logCollection;
            _registry = registry;
            _registryServiceLocal = registryServiceLocal;
            _moduleLoader = moduleLoader;
            _logger = logger;
            _suiteFeatureProvider = suiteFeatureProvider;
            // By default the collection needs to contain the parent to display the Enable/Disable logging checkbox
            // If we're not a managed device we'll only display the parent checkbox but no children.
            // There is one check in OnActivate to show the (A few of them) child checkboxes if we're running as part of a managed device
            LoggingModules = new BindableCollection<ParentLoggingViewModel> { new(Strings.EnableLoggingCheckBox) };
            // Listen to changes to the IsChecked property of the meta parent checkbox named Enable Logging
            LoggingModules.Single().PropertyChanged += LoggingModuleParentChanged;
        }

        /// <summary>
        /// Design-time constructor. Outside the designer it throws, and inside it every service
        /// field stays null.
        /// </summary>
        public SettingsSupportToolsViewModel()
        {
            if (!Execute.InDesignMode)
            {
                ExceptionHelper.ThrowInvalidOperationException("This constructor must only be called while in design mode.");
            }
        }

        /// <summary>
        /// Method to get a collection of ILoggingModules in the correct state. If the module supports being in a state, the module needs
        /// to be in the Initialised state to be returned.
        ///
        /// If the module does not support states it will be returned.
        /// </summary>
        /// <returns>List of ILoggingModules in the correct state for logging settings</returns>
        private List<ILoggingModule> GetActiveLoggingModules()
        {
            // Only loaded modules implementing ILoggingModule are considered.
            List<ILoggingModule> loggingModules = _moduleLoader.GetLoadedModules().OfType<ILoggingModule>().ToList();
            // Modules implementing IStateModule are kept only when Initialised. Modules without
            // state support always pass. The list reflects the modules loaded at the moment of the
            // call.
            loggingModules.RemoveAll(x => x is IStateModule { State: not ModuleState.Initialised });
            return loggingModules;
        }

        protected override void OnActivate()
        {
            //Add each logging module as a child to the logging section
            List<ILoggingModule> loggingModules = GetActiveLoggingModules();
            //Check to see if the Module is a preferred object - if not, set it to the lowest priority
            List<ChildLoggingViewModel> loggerChildren = loggingModules.OrderBy(x => (x as IHavePreferredDisplayRank)?.PreferredDisplayRank ?? uint.MaxValue)
                .Select(x => new ChildLoggingViewModel(_messageQueue, x))
                .ToList();
            // Children are ordered by PreferredDisplayRank. Modules without a rank get
            // uint.MaxValue and go last, and OrderBy is stable, so ties keep the loader's order.
            LoggingModules.Single().AddChildren(loggerChildren);
            UpdateAllSections(loggingModules);
            // The WcsService flag selects the managed-device description.
            SendReportDescription = _suiteFeatureProvider.Features.HasFlag(SuiteFeatureFlags.WcsService) ? Strings.SendReportTextManagedUser : Strings.SendReportText;

            // These names are string literals, so renaming a Show* property needs a matching
            // change here. They must come after UpdateAllSections, because the getters only read
            // the dictionary and raise no notification of their own.
            NotifyOfPropertyChange("ShowLoggingDetailText");
            NotifyOfPropertyChange("ShowLoggingSection");
            NotifyOfPropertyChange("ShowSendReportSection");
            NotifyOfPropertyChange("ShowSaveReportSection");
            NotifyOfPropertyChange("ShowClearLogsSection");
        }

        protected override void OnDeactivate()
        {
            //Dispose of all the logging ViewModels - they subscribe to messages to change resources which can leave dangling
            //objects floating on the pubsub if not cancelled.
            foreach (ParentLoggingViewModel vm in LoggingModules)
            {
                vm.Dispose();
            }
        }

        #region BINDING VARIABLES

        public bool IsSendReportEnabled
        {
            get => _isSendReportEnabled;
            set => SetAndNotify(ref _isSendReportEnabled, value);
        }

        public bool IsSaveReportEnabled
        {
            get => _isSaveReportEnabled;
            set => SetAndNotify(ref _isSaveReportEnabled, value);
        }

        public bool IsClearLogsEnabled
        {
            get => _isClearLogsEnabled;
            set => SetAndNotify(ref _isClearLogsEnabled, value);
        }

        public string SendReportDescription
        {
            get => _sendReportDescription;
            set => SetAndNotify(ref _sendReportDescription, value);
        }

        public string SaveReportLocation
        {
            get => _saveReportLocation;
            set => SetAndNotify(ref _saveReportLocation, value);
        }

        #endregion

        /// <summary>
        /// Only the key's presence is checked, and no value under it is read.
        /// </summary>
        private bool AgentRegistryKeyExists()
        {
            string agentKeyName =
                KeyPathValidation.ToGetString(KeyPath.AgentRegistryLocation);

            return _registry.KeyExists(agentKeyName);
        }

        /// <summary>
        /// Get the path for icon image. This path is taken from IXVEVO.SecurityDashboard.Host.UI
        /// so the user sees the same image that's displayed in the title bar of other report icons
        /// Function exists for clear code and better readability
        /// </summary>
        /// <param name="success">True if the outcome displayed is a success</param>
        /// <returns>Path to icon image to display in report outcome status</returns>
        private static string GetOutcomeIconPath(bool success)
        {
            // The high-contrast images serve both the dark theme and the high-contrast dark theme.
            bool useDarkTheme = ThemeHelper.UseDarkTheme() || ThemeHelper.UseHighContrastDarkTheme();
            string resourceName;

            if (success)
            {
                resourceName = useDarkTheme ? "Modal_Success_HighContrast.png" : "Modal_Success.png";
            }
            else
            {
                resourceName = useDarkTheme ? "Modal_Warning_HighContrast.png" : "Modal_Warning.png";
            }

            // Pack URI into the Host.UI assembly. The named image must be built into that assembly
            // as a resource under Resources/Images, or the icon will not load.
            return $@"pack://application:,,,/IXVEVO.SecurityDashboard.Host.UI;component/Resources/Images/{resourceName}";
        }

        /// <summary>
        /// Sets up the UI settings associated with sending a report
        /// </summary>
        /// <param name="result">The result of the report</param>
        private void UpdateSendReportControl(AgentUploadResult result)
        {
            switch (result)
            {
                case AgentUploadResult.Success:
                    // Managed devices, marked by the WcsService flag, get their own success text.
                    bool isManagedDevice = _suiteFeatureProvider.Contains(SuiteFeatureFlags.WcsService);
                    this.SendReportOutcomeMessage = isManagedDevice ? Strings.SendReportSuccessManagedUser : Strings.SendReportSuccess;
                    this.SendReportOutcomeIcon = GetOutcomeIconPath(true);
                    this.SendReportOutcomeIconName = Strings.IconName_Success;
                    break;

                case AgentUploadResult.PartiallyUploaded:
                    this.SendReportOutcomeMessage = Strings.SendReportPartialSuccess;
                    this.SendReportOutcomeIcon = GetOutcomeIconPath(false);
                    this.SendReportOutcomeIconName = Strings.IconName_Warning;
                    break;

                case AgentUploadResult.Failed:
                    this.SendReportOutcomeMessage = Strings.SendReportFailed;
                    this.SendReportOutcomeIcon = GetOutcomeIconPath(false);
                    this.SendReportOutcomeIconName = Strings.IconName_Warning;
                    break;

                case AgentUploadResult.TooBig:
                    this.SendReportOutcomeMessage = Strings.SendReportTooBig;
                    this.SendReportOutcomeIcon = GetOutcomeIconPath(false);
                    this.SendReportOutcomeIconName = Strings.IconName_Warning;
                    break;

                case AgentUploadResult.Invalid:
                    // Invalid clears the outcome area. It is used to reset before a new attempt
                    // and after a cancel. A value with no case here leaves the previous outcome in
                    // place.
                    this.SendReportOutcomeMessage = "";
                    this.SendReportOutcomeIcon = "";
                    this.SendReportOutcomeIconName = "";
                    break;
            }
        }

        #region BINDING VARIABLES

        public string SendReportOutcomeMessage
        {
            get => _sendReportOutcomeMessage;
            set => SetAndNotify(ref _sendReportOutcomeMessage, value);
        }

        public string SaveReportOutcomeMessage
        {
            get => _saveReportOutcomeMessage;
            set => SetAndNotify(ref _saveReportOutcomeMessage, value);
        }

        public string ClearLogsOutcomeMessage
        {
            get => _clearLogsOutcomeMessage;
            set => SetAndNotify(ref _clearLogsOutcomeMessage, value);
        }

        public string SendReportOutcomeIcon
        {
            get => _sendReportOutcomeIcon;
            set => SetAndNotify(ref _sendReportOutcomeIcon, value);
        }

        public string SendReportOutcomeIconName
        {
            get => _sendReportOutcomeIconName;
            set => SetAndNotify(ref _sendReportOutcomeIconName, value);
        }

        public string SaveReportOutcomeIcon
        {
            get => _saveReportOutcomeIcon;
            set => SetAndNotify(ref _saveReportOutcomeIcon, value);
        }

        public string SaveReportOutcomeIconName
        {
            get => _saveReportOutcomeIconName;
            set => SetAndNotify(ref _saveReportOutcomeIconName, value);
        }

        public string ClearLogsOutcomeIcon
        {
            get => _clearLogsOutcomeIcon;
            set => SetAndNotify(ref _clearLogsOutcomeIcon, value);
        }

        public string ClearLogsOutcomeIconName
        {
            get => _clearLogsOutcomeIconName;
            set => SetAndNotify(ref _clearLogsOutcomeIconName, value);
        }

        #endregion

        /// <summary>
        /// Method to handle the PropertyChanged event of the LoggingModuleParent object because
        /// UI Elements aren't aware of child IsChecked values being changed.
        /// We need to make sure the UI displays some helper text if no logging is active
        /// Notify the UI that a helper property has changed (ShowLoggingDetailText)
        ///
        /// This might no longer be an issue with the child elements not being displayed by default on non-managed devices,
        /// but it will help with displaying the text properly when all children are disabled on a managed device
        /// </summary>
        /// <param name="sender">Object that raised the event - unused</param>
        /// <param name="e">Event arguments - unused</param>
        private void LoggingModuleParentChanged(object sender, PropertyChangedEventArgs e)
        {
            NotifyOfPropertyChange(nameof(ShowLoggingDetailText));
        }

        /// <summary>
        /// Method to handle when the Send Report button is pushed
        /// Opens a dialog for the user to write their report
        /// Sends the report to the Agent for caching of report
        /// Agent will also collate the logs from each active module into log files to be sent with the report
        /// </summary>
        public async Task ShowSendReportDialog()
        {
            // Disabled for the whole operation so the command cannot run twice at once. Every exit
            // path re-enables it.
            IsSendReportEnabled = false;
            UpdateSendReportControl(AgentUploadResult.Invalid);
            bool isManagedDevice = _suiteFeatureProvider.Contains(SuiteFeatureFlags.WcsService);
            SendReportDialogViewModel sendReportViewModel = new SendReportDialogViewModel(isManagedDevice);

            // False means the user closed the dialog without sending.
            if (!await _childWindowManager.ShowSendReportDialog(sendReportViewModel))
            {
                _logger.Debug("Send report canceled by user.");
                UpdateSendReportControl(AgentUploadResult.Invalid);
                IsSendReportEnabled = true;
                return;
            }

            // The user's message is written to the debug log.
            _logger.Debug("Send report '{message}' received from the user.", sendReportViewModel.Message);

            // Starts empty so that an exception from CollectLogBundles falls through to the empty
            // check below and shows Failed instead of escaping the command.
            IList<string> logs = new List<string>();
            try
            {
                // get log bundles from modules
                logs = await _logCollection.CollectLogBundles();
                _logger.Debug($"{logs.Count} log bundles collected from the modules.");
            }
            catch (Exception ex)
            {
                _logger.Error(ex, "Exception thrown while creating log bundles.");
            }
            // With no bundles, both the upload and the delete are skipped. The button is
            // re-enabled on every return path.
            if (logs.Count == 0)
            {
                _logger.Debug("No logs collected from modules.");
                UpdateSendReportControl(AgentUploadResult.Failed);
                IsSendReportEnabled = true;
                return;
            }

            AgentUploadResult result;
            // Every bundle gets its own new GUID as id but carries the same user message. An
            // upload exception is shown as Failed, the same as a Failed result.
            try
            {
                // associate the message with each log bundle
                List<LogBundle> uploads = logs.Select(l => new LogBundle(Guid.NewGuid().ToString(), l, sendReportViewModel.Message)).ToList();

                // upload logs to the Agent
                result = await _agentUpload.UploadLogs(uploads);
                _logger.Debug("Log bundles uploaded to the controller.");
            }
            catch (Exception ex)
            {
                _logger.Error(ex, "Exception thrown while uploading log bundles.");
                result = AgentUploadResult.Failed;
            }

            // Delete the temporary log bundles
            try
            {
                // Runs whatever the upload result was. A delete failure is only logged and never
                // changes the outcome shown.
                await _logCollection.DeleteLogBundles(logs);
                _logger.Debug("Temporary log bundles deleted.");
            }
            catch (Exception ex)
            {
                _logger.Error(ex, "Exception thrown while deleting log bundles.");
            }
            UpdateSendReportControl(result);
            IsSendReportEnabled = true;
        }

        /// <summary>
        /// Method to save a report to disk. This requests the Agent to collate logs from all active modules into
        /// a single combined ZIP file that the user can save to local disk for perusal at their convenience
        /// </summary>
        public async Task ShowSaveReportDialog()
        {
            // this routine is inefficient because we really don't need to collate the logs (as in ShowSendReport()) if the user decides
            // to cancel out of the save dialog, but it's so simple (and no need to co-ordinate with the Agent) that we'll keep it this way

            IsSaveReportEnabled = false;
            SaveReportOutcomeMessage = "";
            SaveReportOutcomeIcon = "";
            // Cleared so the loop below can tell when it has written its first file, and so
            // SaveReportOpenFolder does nothing until a new copy is made.
            SaveReportLocation = "";

            // Hyphens replace the time colons, which Windows file names do not allow. The
            // invariant culture keeps the digits and separators the same under every locale.
            string reportFilename = $"{Strings.SaveReportFilePrefix} {Environment.MachineName} {DateTime.Now.ToString("yyyy-MM-dd HH-mm-ss", CultureInfo.InvariantCulture)}";
            // The dialog filter is made of description|pattern pairs. The appended pattern lists
            // every file, whatever its extension.
            string filterMask = Strings.SaveReportFileFilter + "|*.*";

            string reportSaveDefaultFolder = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);
            try
            {
                // look for last path where you saved a file, if none use default
                object keyValue =
                    _registryServiceLocal.GetValue(KeyPathValidation.ToString(UserKeyPath.CurrentUser),
                        SaveReportRegistryValueName, string.Empty);

                // A missing, empty or non-string value leaves Documents as the starting folder.
                if (!string.IsNullOrEmpty(keyValue as string))
                {
                    reportSaveDefaultFolder = keyValue.ToString();
                }
            }
            catch (Exception)
            {
                // A registry read failure is only logged, and the dialog then opens in Documents.
                _logger.Warning("Unable to get {RegValue} state", SaveReportRegistryValueName);
            }

            SaveFileDialog reportDialog = new SaveFileDialog
            {
                Title = Strings.SaveReportDialogTitle,
                FileName = reportFilename,
                Filter = filterMask,
                InitialDirectory = reportSaveDefaultFolder
            };
            // ShowDialog returns bool?, and both false and null count as cancel. Passing the main
            // window makes the dialog modal to it.
            if (reportDialog.ShowDialog(Application.Current.MainWindow) != true)
            {
                _logger.Debug("User cancelled save file dialog");
                IsSaveReportEnabled = true;
                return;
            }

            string reportName = reportDialog.FileName;
            if (string.IsNullOrEmpty(reportName))
            {
                _logger.Debug("No file name from save file dialog");
                IsSaveReportEnabled = true;
                return;
            }

            // GetDirectoryName gives null for a root path and empty for a bare name. In either
            // case no folder is remembered.
            string reportSaveLocation = Path.GetDirectoryName(reportName);
            if (!string.IsNullOrEmpty(reportSaveLocation))
            {
                try
                {
                    // save this location for the next time the user wants to save a report
                    _registryServiceLocal.SetValue(KeyPathValidation.ToString(UserKeyPath.CurrentUser),
                        SaveReportRegistryValueName, reportSaveLocation, RegistryValueKind.Unknown);
                }
                catch (Exception)
                {
                    // Failing to remember the folder only logs a warning, and the save still goes
                    // ahead.
                    _logger.Warning("Unable to set {RegValue} setting", SaveReportRegistryValueName);
                }

            }

            _logger.Debug("Save report requested by user - location = " + reportName);

            IList<string> logs = new List<string>();
            try
            {
                // get log bundles from modules
                logs = await _logCollection.CollectLogBundles();
                _logger.Debug($"{logs.Count} logs bundles collected from the modules.");
                if (logs.Count == 0)
                {
                    throw new InvalidOperationException("No log bundles were collected from the modules.");
                }

                // The expectation for multiple log files is the User requested a saved report file of MyReport.zip
                // If two modules supply zip files, then they would be MyReport (1).zip and MyReport (2).zip -
                // NOT something like Report.log (1).zip
                // Therefore, we distinguish the behaviour by whether we have one log or more than one
                if (logs.Count == 1)
                {
                    // A single bundle keeps the chosen name but takes the bundle's extension.
                    // Choosing MyReport.zip for a bundle ending .log writes MyReport.log. An
                    // existing file of that name is overwritten.
                    string newReportName = Path.ChangeExtension(reportName, Path.GetExtension(logs[0]));
                    File.Copy(logs[0], newReportName, true);
                    SaveReportLocation = newReportName;
                }
                else
                {
                    // Number each file so that the files don't overwrite each other
                    for (int index = 0; index < logs.Count; index++)
                    {
                        // Several bundles are numbered from 1, and each keeps its own extension.
                        // MyReport.zip with bundles a.zip and b.log gives MyReport (1).zip and
                        // MyReport (2).log.
                        string newReportName = Path.GetFileNameWithoutExtension(reportName) + string.Format(" ({0})", index + 1) + Path.GetExtension(logs[index]);
                        // GetDirectoryName can return null, in which case only the bare file name
                        // is used.
                        string finalName = Path.Combine(Path.GetDirectoryName(reportName) ?? "", newReportName);
                        File.Copy(logs[index], finalName, true);

                        // Only the first file written is recorded, so Open folder highlights that
                        // one.
                        if (SaveReportLocation == "")
                        {
                            SaveReportLocation = finalName;
                        }
                    }
                }

                SaveReportOutcomeMessage = Strings.SaveReportSuccess;
                SaveReportOutcomeIcon = GetOutcomeIconPath(true);
                SaveReportOutcomeIconName = Strings.IconName_Success;
            }
            catch (Exception ex)
            {
                _logger.Error(ex, "Exception thrown while exporting logs.");
                SaveReportOutcomeMessage = Strings.SaveReportFailed;
                SaveReportOutcomeIcon = GetOutcomeIconPath(false);
                SaveReportOutcomeIconName = Strings.IconName_Warning;
            }
            // Re-enabled before the temporary bundles are deleted, so the button is usable again
            // while deletion finishes.
            IsSaveReportEnabled = true;

            // Delete the temporary log bundles
            if (logs.Count > 0)
            {
                try
                {
                    await _logCollection.DeleteLogBundles(logs);
                    _logger.Debug("Temporary log bundles deleted.");
                }
                catch (Exception ex)
                {
                    _logger.Error(ex, "Exception thrown while deleting log bundles.");
                }
            }
        }

        /// <summary>
        /// Open Explorer at the folder with the Saved Report file
        /// </summary>
        public void SaveReportOpenFolder()
        {
            // There is nothing to open until a save has recorded a location.
            if (string.IsNullOrEmpty(SaveReportLocation))
            {
                return;
            }
            // Avoid blocking UI thread - Open explorer.exe in task
            Task.Run(() =>
            {
                // get %systemroot% which is the drive where windows is installed (usually C:\Windows)
                string explorerLocation = Path.Combine(Environment.ExpandEnvironmentVariables("%SystemRoot%"), "explorer.exe");

                // The /select, switch opens the folder with the file highlighted. The quotes keep
                // a path containing spaces as one argument. Disposing the Process after Start
                // releases only the object and does not close Explorer.
                string explorerArguments = "/select,\"" + SaveReportLocation + "\"";
                using Process proc = new Process();
                proc.StartInfo.FileName = explorerLocation;
                proc.StartInfo.Arguments = explorerArguments;
                try
                {
                    proc.Start();
                }
                catch (Exception ex)
                {
                    // A start failure is only logged, and the user sees no message.
                    _logger.Error($"Error - Exception calling process {proc.StartInfo.FileName} with args {proc.StartInfo.Arguments} - {ex}");
                }
            });
        }

        /// <summary>
        /// Clear logs currently stored on disk. This requests the Agent to clear all logs (even those currently opened by a module
        /// or the Host).
        /// </summary>
        public async Task ShowClearLogsDialog()
        {
            IsClearLogsEnabled = false;
            // Clears the previous outcome so a stale message is not shown while the confirmation
            // is open.
            ClearLogsOutcomeMessage = "";
            ClearLogsOutcomeIcon = "";

            MessageDialogResult messageDialogResult = await _childWindowManager.ShowMessageDialog(Strings.ClearLogsDialogTitle,
                Strings.ClearLogsDialogMessage, MessageDialogParameters.SimpleConfirmation());

            // A null result and any response other than Positive both count as cancel.
            if (messageDialogResult?.Response != MessageDialogResult.MessageDialogResponse.Positive)
            {
                IsClearLogsEnabled = true;
                return;
            }
            _logger.Debug("Clear logs requested by user.");

            try
            {
                //request the Agent to clear the log files.
                await _logCollection.ClearLogFiles();
                _logger.Debug(" Clear log files completed.");
                // The success outcome is set only after ClearLogFiles completes without throwing.
                ClearLogsOutcomeMessage = Strings.ClearLogsSuccess;
                ClearLogsOutcomeIcon = GetOutcomeIconPath(true);
                ClearLogsOutcomeIconName = Strings.IconName_Success;
            }
            catch (Exception ex)
            {
                _logger.Error(ex, "Exception thrown while clearing logs.");
                ClearLogsOutcomeMessage = Strings.ClearLogsFailed;
                ClearLogsOutcomeIcon = GetOutcomeIconPath(false);
                ClearLogsOutcomeIconName = Strings.IconName_Warning;
            }
            IsClearLogsEnabled = true;
        }

        /// <summary>
        /// Method to report to the main Host that there is no need to display this view
        ///
        /// If we're running in a managed environment, we'll always have a logging modules (because it's built into the Host)
        /// therefore there will at least be the parent checkbox available to the UI, however as no other modules are loaded
        /// (and will not be loaded either), the UI doesn't have any options to display
        ///
        /// Similarly, running in an unmanaged environment, the view will be displayed, however it only has the single parent
        /// checkbox to change Default logging status - this too isn't options that should be displayed
        ///
        /// So - in either case, we return true if there aren't any options to show on the view, and false if there are other
        /// subsections to display.
        /// </summary>
        /// <returns>True to skip the display on the UI, false to show on the UI</returns>
        public bool IsEmpty()
        {
            // Recomputes the sections from the modules loaded now, so it can be called before the
            // page is ever activated. Returns true only when all four sections are hidden. It
            // raises no change notification for the Show* properties.
            UpdateAllSections(GetActiveLoggingModules());
            return !_sectionsVisibility.Values.Any(v => v);
        }

        /// <summary>
        /// Method to update all dependency properties with if a section is available to be shown
        /// </summary>
        /// <param name="loggingModules">A list of active logging modules</param>
        private void UpdateAllSections(List<ILoggingModule> loggingModules)
        {
            //Only active modules in the collection
            _sectionsVisibility[Sections.Logging] = loggingModules.Any();

            //Filter active log collectors as there is no point in displaying options if there are no loaded modules that require them
            bool isLogCollectorActive = _moduleLoader.GetLoadedModules().OfType<ILogCollector>().Any();
            // Send needs a log collector, the agent registry key, and the WindowsConnector flag
            // absent. The collector check looks at every loaded module, without the state filter
            // applied to logging modules.
            _sectionsVisibility[Sections.SendReport] = isLogCollectorActive && AgentRegistryKeyExists() && !_suiteFeatureProvider.Features.HasFlag(SuiteFeatureFlags.WindowsConnector);
            // Save and Clear each need a log collector plus their own suite flag.
            _sectionsVisibility[Sections.SaveReport] = isLogCollectorActive && _suiteFeatureProvider.Features.HasFlag(SuiteFeatureFlags.SaveReport);
            _sectionsVisibility[Sections.ClearLogs] = isLogCollectorActive && _suiteFeatureProvider.Features.HasFlag(SuiteFeatureFlags.ClearLogs);
        }

        /// <summary>
        /// Typed collection to handle the logging checkboxes on the UI - some are children of the umbrella Enable Logging checkbox
        /// </summary>
        public BindableCollection<ParentLoggingViewModel> LoggingModules { get; }

        public bool ShowLoggingSection => _sectionsVisibility[Sections.Logging];

        public bool ShowSendReportSection => _sectionsVisibility[Sections.SendReport];

        public bool ShowSaveReportSection => _sectionsVisibility[Sections.SaveReport];

        public bool ShowClearLogsSection => _sectionsVisibility[Sections.ClearLogs];

        /// <summary>
        /// Method to determine if the UI should display text to say that logging is not active
        /// Required because we need to not display the text when all the checkboxes are disabled, which
        /// is also what happens when the umbrella checkbox is disabled, which is when we want the text to
        /// appear
        /// Essentially those children checkboxes are only displayed when we know we're on a managed device which
        /// can have either enabled or disabled (and therefore expandable / collapsible or not)
        /// </summary>
        public bool ShowLoggingDetailText
        {
            get
            {
                // With SaveLogging set, the text never shows, whatever the checkbox state.
                if (_suiteFeatureProvider.Features.HasFlag(SuiteFeatureFlags.SaveLogging))
                {
                    return false;
                }
                // Otherwise the text shows only when the parent checkbox reads false.
                return LoggingModules.Single().IsChecked == false;
            }
        }

        #region Enums

        /// <summary>
        /// Every member here needs an entry in _sectionsVisibility. The Show*Section getters index
        /// the dictionary directly and would throw KeyNotFoundException for a missing one.
        /// </summary>
        private enum Sections
        {
            Logging,
            SendReport,
            SaveReport,
            ClearLogs
        }

        #endregion
    }
}
