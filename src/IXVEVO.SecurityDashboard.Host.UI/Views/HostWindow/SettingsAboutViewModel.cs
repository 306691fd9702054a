using System.Collections.Immutable;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Text;
using System.Windows;
using IXVEVO.Honeycomb.Sdk.Win10.Logging.Hosts;
using IXVEVO.Honeycomb.Sdk.Win10.Messaging.InProcess;
using IXVEVO.Honeycomb.Sdk.Win10.Modules;
using IXVEVO.SecurityDashboard.Host.Services;
using IXVEVO.SecurityDashboard.Host.Services.Messages;
using IXVEVO.SecurityDashboard.Host.Services.Registry;
using IXVEVO.SecurityDashboard.Sdk.Modules;
using IXVEVO.SecurityDashboard.Sdk.Services;
using IXVEVO.SecurityDashboard.Sdk.Services.Registry;
using IXVEVO.SecurityDashboard.Sdk.Services.Types.Registry;
using Stylet;

namespace IXVEVO.SecurityDashboard.Host.UI.Views.HostWindow;

public class SettingsAboutViewModel : Screen, INeoSettingPage
{
    private readonly IHostLogger                _hostLogger;
    private readonly IModuleLoader              _moduleLoader;
    private readonly IMessageQueue              _messageQueue;
    private readonly IRegistryServiceLocal      _registryServiceLocal;
    private readonly IModuleDisplayOrder        _moduleDisplayOrder;
    private readonly ISuiteDisplayNameProvider  _suiteDisplayNameProvider;
    private readonly ISuiteFeatureProvider      _suiteFeatureProvider;

    /// <summary>
    /// Registry value name read by GetComputerID under the local-machine key path.
    /// </summary>
    private readonly string                     _computerID_registryKey = "BMS.OEMFingerprint";

    /// <summary>
    /// Created on each activation and disposed on deactivation, so module messages are handled only
    /// while the page is active.
    /// </summary>
    private MessageQueueSubscriber?          _messageQueueSubscriber;

    private ApplicationDisplayInfo?          _appDisplayInfo;

    public ApplicationDisplayInfo? AppDisplayInfo
    {
        get  => _appDisplayInfo;
        set  => SetAndNotify(ref _appDisplayInfo, value);
    }

    private BindableCollection<ModuleDisplayInfo>? _moduleDisplayInfos;

    public BindableCollection<ModuleDisplayInfo>? ModuleDisplayInfos
    {
        get => _moduleDisplayInfos;
        set => SetAndNotify(ref _moduleDisplayInfos, value);
    }

    private string? _computerID;

    public string? ComputerID
    {
        get => _computerID;
        protected set
        {
            SetAndNotify(ref _computerID, value);
        }
    }


    public SettingsAboutViewModel(IHostLogger                           hostLogger,
                                  IModuleLoader                         moduleLoader,
                                  IMessageQueue                         messageQueue,
                                  IRegistryServiceLocal                 registryServiceLocal,
                                  IModuleDisplayOrder                   moduleDisplayOrder,
                                  ISuiteDisplayNameProvider             suiteDisplayNameProvider,
                                  ISuiteFeatureProvider                 suiteFeatureProvider)
    {
        _hostLogger              = hostLogger;
        _moduleLoader            = moduleLoader;
        _messageQueue            = messageQueue;
        _registryServiceLocal    = registryServiceLocal;
        _moduleDisplayOrder      = moduleDisplayOrder;
        _suiteDisplayNameProvider= suiteDisplayNameProvider;
        _suiteFeatureProvider    = suiteFeatureProvider;
    }

    /// <summary>
    /// Designer-only constructor: outside design mode it throws, so a runtime instance always comes
    /// through the injecting constructor and has its services set.
    /// </summary>
    public SettingsAboutViewModel()
    {
        if (!Execute.InDesignMode)
        {
            Honeycomb.Sdk.Win10.Common.ExceptionHelper.ThrowInvalidOperationException("This constructor must only be called while in design mode.");
        }
    }

    protected override void OnActivate()
    {
        ComputerID = GetComputerID();

        var assemblyLocation = System.Reflection.Assembly.GetExecutingAssembly().Location;
        var versionInfo = FileVersionInfo.GetVersionInfo(assemblyLocation);

        ModuleDisplayInfos = new BindableCollection<ModuleDisplayInfo>(GetModulesToDisplay());
        AppDisplayInfo     = new ApplicationDisplayInfo
        {
            Title = _suiteDisplayNameProvider.SuiteDisplayName ?? Resources.Strings.Title,
            Version = versionInfo.FileVersion,
            Copyright = versionInfo.LegalCopyright,
        };

        // Subscribed after the module list is built, so HandleStateChange always replaces an
        // existing collection.
        _messageQueueSubscriber = new MessageQueueSubscriber(_messageQueue)
            .Subscribe<ModuleStateChangeMessage>(ModuleStateChangeMessage.MessageTypeId, HandleStateChange);

        // These three properties are computed and have no backing field, so the change notices
        // here make bindings re-read them on each activation.
        NotifyOfPropertyChange(nameof(ShowEulaLink));
        NotifyOfPropertyChange(nameof(ShowAIPolicyLink));
        NotifyOfPropertyChange(nameof(ShowFeedbackLink));
    }

    protected override void OnDeactivate()
    {
        _messageQueueSubscriber?.Dispose();
    }

    /// <summary>
    /// Always reports the page as having content.
    /// </summary>
    public bool IsEmpty()
    {
        return false;
    }

    /// <summary>
    /// Keeps modules that are IUiModule and either are not IStateModule or have State Present,
    /// ordered by display rank of their SdkIdentifier. A module is then added only if its assembly
    /// and file version info were found and it is IConfigurableModule.
    /// </summary>
    private IList<ModuleDisplayInfo> GetModulesToDisplay()
    {
        List<ModuleDisplayInfo> moduleDisplayInfos = new();
        ImmutableList<IModule>    loadedModules    = _moduleLoader.GetLoadedModules()
                                                             .Where(x => x is IUiModule)
                                                             .Where(x => x is not IStateModule stateModule || stateModule.State == ModuleState.Present)
                                                             .OrderBy( x => _moduleDisplayOrder.GetDisplayOrderRank(x.SdkIdentifier))
                                                             .ToImmutableList();

        foreach (var module in loadedModules)
        {
            Assembly?       assembly = null;
            FileVersionInfo? versionInfo = null;

            // Get the version info for the module
            try
            {
                assembly = Assembly.GetAssembly(module.GetType());
            }

            catch (ArgumentNullException ex)
            {
                // On failure assembly stays null and the module is skipped by the check below.
                _hostLogger.Debug($"Module assembly was not able to be found in AboutViewModel: {ex.Message}");
            }

            try
            {
                versionInfo = FileVersionInfo.GetVersionInfo(assembly?.Location);
            }

            catch (FileNotFoundException ex)
            {
                _hostLogger.Debug($"Assembly file version information was not found in AboutViewModel: {ex.Message}");
            }
            

            // Only add those modules that have file versions
            if (assembly != null && versionInfo != null)
            {
                if (module is IConfigurableModule moduleInfo)
                {
                    // The module's Version string is shown as ModuleVersion and is also the
                    // DisplayVersion fallback when the module has no IHaveDisplayVersion.
                    var           moduleVersion = module.Version.ToString();
                    var moduleDisplayInfo = new ModuleDisplayInfo
                    {
                        Title = moduleInfo.Title,
                        ModuleVersion = moduleVersion,
                        DisplayVersion = module is IHaveDisplayVersion hdv ? hdv.DisplayVersion : moduleVersion,
                        AboutText = module is IHaveAboutText about ? about.AboutText : string.Empty,
                    };
                    moduleDisplayInfos.Add(moduleDisplayInfo);
                }
            }
        }
        return moduleDisplayInfos;
    }



    /// <summary>
    /// Any failure reading the registry is logged and leaves the fingerprint empty, which
    /// ProcessFingerprintString turns into the resource default.
    /// </summary>
    private string GetComputerID()
    {
        var fingerprint = string.Empty;

        try
        {
            // Returns string.Empty when the value is absent; a non-string value fails the cast and
            // is handled by the catch below.
            fingerprint = (string)_registryServiceLocal.GetValue(KeyPath.LocalMachine.ToGetString(), _computerID_registryKey,string.Empty);
        }

        catch (Exception ex)
        {
            _hostLogger.Debug(ex, "Unable to get Fingerprint in AboutViewModel - using the default value of ({Default})", string.Empty);
        }

        return ProcessFingerprintString(fingerprint);
    }

    /// <summary>
    /// Under 16 characters gives the default text; otherwise the first 16 characters are grouped by
    /// four, and any characters after the 16th are dropped. For example, "0123456789ABCDEFXY"
    /// becomes "0123-4567-89AB-CDEF".
    /// </summary>
    private static string ProcessFingerprintString(string fingerprint)
    {
        var res = Resources.Strings.ComputerID_DefaultValue;

        if (fingerprint.Length >= 16)
        {
            res = fingerprint[..4] +"-"+
                  fingerprint[4..8] + "-" +
                  fingerprint[8..12] + "-" +
                  fingerprint[12..16];
        }

        return res;
    }

    /// <summary>
    /// The EULA link is shown unless the SuppressEULA feature flag is set.
    /// </summary>
    public bool ShowEulaLink => !_suiteFeatureProvider.Features.HasFlag(SuiteFeatureFlags.SuppressEULA);

    /// <summary>
    /// The AI policy link is always hidden.
    /// </summary>
    public bool ShowAIPolicyLink => false;

    public bool ShowFeedbackLink => _suiteFeatureProvider.Features.HasFlag(SuiteFeatureFlags.ShowFeedback);

    /// <summary>
    /// The message content is ignored; the full list is rebuilt and assigned as a new collection,
    /// so the setter notifies bindings.
    /// </summary>
    private void HandleStateChange(ModuleStateChangeMessage message)
    {
        ModuleDisplayInfos = new BindableCollection<ModuleDisplayInfo>(GetModulesToDisplay());
    }

    public void CopyToClipboard()
    {
        StringBuilder sb = new();

        sb.AppendLine($"{AppDisplayInfo.Title} {AppDisplayInfo.Version}");
        sb.AppendLine();
        sb.AppendLine(AppDisplayInfo.Copyright);
        sb.AppendLine();
        sb.AppendLine($"Computer ID: {ComputerID}");
        sb.AppendLine();

        foreach (var m in ModuleDisplayInfos)
        {
            sb.AppendLine($"{m.Title} {m.DisplayVersion} (module version {m.ModuleVersion})");
            if (!string.IsNullOrEmpty(m.AboutText))
            {
                var text = m.AboutText;
                // Long about text is cut before splitting. For example, 1500 characters become the
                // first 1024 followed by "...".
                if (text.Length > 1024)
                {
                    text = $"{text[..1024]}...";
                }
                // Splits only on Environment.NewLine and drops empty entries; each line is trimmed
                // and indented by one tab under its module.
                foreach (var line in text.Split(new [] {Environment.NewLine}, StringSplitOptions.RemoveEmptyEntries))
                {
                    sb.AppendLine($"\t{line.Trim()}");
                }
            }
            sb.AppendLine();
        }

        // Invariant culture keeps the timestamp format the same whatever the user's locale.
        sb.AppendLine(DateTime.Now.ToString(System.Globalization.CultureInfo.InvariantCulture));

        Clipboard.SetText(sb.ToString());
    }
}
