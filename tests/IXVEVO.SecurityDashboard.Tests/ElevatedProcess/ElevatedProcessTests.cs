/*
 * Each test builds the helper's host with its SDK directories redirected to a temporary folder,
 * and a SystemInterfaceManager that plays the host without starting a process. Serve connects a
 * pipe client for one message family and starts the helper's handler reading from it, so requests
 * sent through _host reach that handler. The tests cover the hosted services, module loading over
 * the ModuleApi pipe, log collection, and the error bodies of Windows-bound handlers. xUnit builds
 * a new instance for each test, so every test gets a fresh temporary folder, helper and host, and
 * Dispose tears them down. The shared collection keeps these tests from running in parallel on the
 * same pipe names.
 */
using System.IO.Compression;
using Autofac;
using ElevatedTestModule;
using IXVEVO.Honeycomb.Sdk.Win10.Directories;
using IXVEVO.Honeycomb.Sdk.Win10.Identifiers;
using IXVEVO.Honeycomb.Sdk.Win10.Logging;
using IXVEVO.Honeycomb.Sdk.Win10.Logging.Hosts;
using IXVEVO.Honeycomb.Sdk.Win10.Messaging.OutOfProcess;
using IXVEVO.Honeycomb.Sdk.Win10.Services.GuidFactory;
using IXVEVO.SecurityDashboard.ElevatedProcess;
using IXVEVO.SecurityDashboard.ElevatedProcess.MessageHandlers;
using IXVEVO.SecurityDashboard.ElevatedProcess.MessageHandlers.LogCollection;
using IXVEVO.SecurityDashboard.ElevatedProcess.MessageHandlers.ModuleApi;
using IXVEVO.SecurityDashboard.ElevatedProcess.MessageHandlers.Tpm;
using IXVEVO.SecurityDashboard.ElevatedProcess.MessageHandlers.Wmi;
using IXVEVO.SecurityDashboard.ElevatedProcess.MessageHandlers.Wmi.HP;
using IXVEVO.SecurityDashboard.Host.Messaging;
using IXVEVO.SecurityDashboard.Host.Messaging.ModuleApi;
using IXVEVO.SecurityDashboard.Host.Messaging.Tpm;
using IXVEVO.SecurityDashboard.Host.Messaging.Wmi.HP;
using IXVEVO.SecurityDashboard.Host.Services;
using IXVEVO.SecurityDashboard.Host.Services.LogCollection;
using IXVEVO.SecurityDashboard.Host.Services.Wmi;
using IXVEVO.SecurityDashboard.Sdk.Services.Types.Tpm;
using IXVEVO.SecurityDashboard.Sdk.Services.Wmi;
using IXVEVO.SecurityDashboard.SystemInterfaces.ModuleApi;
using IXVEVO.SecurityDashboard.Utilities.ProcessManagement;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Xunit;

namespace IXVEVO.SecurityDashboard.Tests.ElevatedProcess;

/// <summary>
/// The helper's container as Program builds it (its SDK directories moved to a temporary folder),
/// joined over the real pipes to the host's pipe server, as the two programs join them. The
/// helper's own pipe service is not started: it refuses this machine's unsigned server.
/// </summary>
[Collection("HostHelperPipes")]
public sealed class ElevatedProcessTests : IDisposable
{
    private readonly string _root = Directory.CreateTempSubdirectory("elevated-tests").FullName;
    private readonly IHost _helper;
    private readonly SystemInterfaceManager _host;
    /// <summary>
    /// Clients opened by Serve, kept so that Dispose can close them.
    /// </summary>
    private readonly List<NamedPipeClient> _clients = new();

    public ElevatedProcessTests()
    {
        // The helper's settings file, as an install lays it down, with its log written to a text file.
        Directory.CreateDirectory(Path.Join(_root, "config"));
        // The settings file is named after the helper's identifier in "D" form and goes in
        // root/config, which is what the Symendpoint root resolves to in TempDirectoryResolver.
        File.WriteAllText(Path.Join(_root, "config", Program.SdkIdentifier.Id.ToString("D") + ".json"),
            """{"LoggingEnabled": true, "LogDestination": "File", "LogFormat": "Text"}""");
        // Autofac's default is that the last registration of a service wins, so this resolver
        // takes precedence over any that Program registers earlier.
        _helper = Program.CreateHostBuilder(true)
            .ConfigureContainer<ContainerBuilder>(x => x.RegisterInstance<ISdkDirectoryResolver>(new TempDirectoryResolver(_root)))
            .Build();
        // The host side logs through the helper's own logger, and NoProcess keeps it from
        // launching anything.
        _host = new SystemInterfaceManager(Resolve<IHostLogger>(), new NoProcess());
    }

    private T Resolve<T>() where T : notnull => _helper.Services.GetRequiredService<T>();

    private async Task Serve<THandler>(string family) where THandler : IMessageHandler
    {
        // Pipe names are looked up by family, such as "ModuleApi" or "Wmi.HP".
        var pipeName = SystemInterfaceManager.PipeNames[family];
        var client = await NamedPipeClient.Create(pipeName, () => NamedPipeClient.Connect(pipeName));
        _clients.Add(client);
        // The receive task is not awaited, so Serve returns once the client exists and the handler
        // keeps reading in the background.
        _ = Resolve<THandler>().ReceiveMessagesAsync(client);
    }

    [Fact]
    public void ProgramContainerResolvesBothHostedServices()
    {
        var services = _helper.Services.GetServices<IHostedService>().ToList();
        Assert.Single(services.OfType<NamedPipeService>());
        Assert.Single(services.OfType<ModuleLoadingService>());
    }

    [Fact]
    public async Task ModuleLoadingKeepsOnlyElevatedModulesWhoseApiAnswersOverThePipe()
    {
        // The module goes into its own folder under the application directory, so that its load
        // context shares the SDK assembly of the helper.
        var modules = Path.Join(AppContext.BaseDirectory, "elevated-modules-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(modules);
        // The unique folder keeps runs apart; the copy is renamed but keeps the .honeycomb.dll
        // ending.
        File.Copy(Path.Join(AppContext.BaseDirectory, "ElevatedTestModule.honeycomb.dll"), Path.Join(modules, "Elevated.honeycomb.dll"));
        var moduleLoadingService = _helper.Services.GetServices<IHostedService>().OfType<ModuleLoadingService>().Single();
        await moduleLoadingService.StartAsync(CancellationToken.None);
        // StartAsync only starts the background work; awaiting ExecuteTask waits until module
        // loading has finished, so the folder can be deleted after it.
        await moduleLoadingService.ExecuteTask!;
        Directory.Delete(modules, true);
        await Serve<IModuleApiMessageHandler>("ModuleApi");

        // ElevatedModule answers "status" with "STATUS" and return code 7, and the response must
        // carry the request's correlation id.
        var request = new InvokeModuleApiRequest(Guid.NewGuid()) { Body = new DataIn { ApiId = ElevatedModule.Identifier.Id, Data = "status" } };
        var response = await _host.SendMessageAsync<InvokeModuleApiRequest, InvokeModuleApiResponse>(request);
        Assert.Equal(7u, response.Body.ReturnCode);
        Assert.Equal("STATUS", response.Body.Data);
        Assert.Equal(request.Metadata.CorrelationId, response.Metadata.CorrelationId);

        var loaded = Resolve<IModuleLoader>().GetLoadedModules().Select(x => x.SdkIdentifier.Id).ToList();
        Assert.Contains(ElevatedModule.Identifier.Id, loaded);
        Assert.DoesNotContain(PlainModule.Identifier.Id, loaded);

        // The unmarked module is loaded nowhere, so nothing serves its API.
        request = new InvokeModuleApiRequest(Guid.NewGuid()) { Body = new DataIn { ApiId = PlainModule.Identifier.Id } };
        response = await _host.SendMessageAsync<InvokeModuleApiRequest, InvokeModuleApiResponse>(request);
        // A request for an API that no loaded module serves comes back as an error body, not as an
        // exception.
        AssertError(response.Body, nameof(InvalidOperationException));
    }

    [Fact]
    public async Task LogCollectionBundlesDeletesAndClearsTheProgramsLogFiles()
    {
        await Serve<ILogCollectionMessageHandler>("LogCollection");
        // The constructor's settings send the log to a text file, so this line ends up in a file
        // under the Host logs folder.
        Resolve<ILogger>().Information("helper line");
        var logCollection = new LogCollectionService(new GuidFactory(), _host, Resolve<ILogger>());

        // One bundle is expected, holding exactly one zip entry: the log file with the line
        // written above.
        var bundle = Assert.Single(await logCollection.CollectLogBundles());
        using (var zip = ZipFile.OpenRead(bundle))
        {
            using var log = new StreamReader(Assert.Single(zip.Entries).Open());
            Assert.Contains("helper line", log.ReadToEnd());
        }

        // Only bundles are deleted: a file outside the bundle folder stays.
        var logs = Resolve<ISdkDirectoryResolver>().ResolveSdkDirectories(SdkRootDirectory.Host).LogsDirectory;
        var logFile = Assert.Single(Directory.GetFiles(logs));
        await logCollection.DeleteLogBundles(new List<string> { logFile });
        Assert.True(File.Exists(logFile));
        await logCollection.DeleteLogBundles(new List<string> { bundle });
        Assert.False(File.Exists(bundle));

        // After the log files are cleared, a new bundle is still made, but it has no entries.
        await logCollection.ClearLogFiles();
        using var empty = ZipFile.OpenRead(Assert.Single(await logCollection.CollectLogBundles()));
        Assert.Empty(empty.Entries);
    }

    // TPM, public and private WMI reach their Windows boundary; the error comes back in the body.
    [Fact]
    public async Task WindowsBoundRequestsReturnTheirErrorBody()
    {
        await Serve<ITpmMessageHandler>("Tpm");
        await Serve<IPublicWmiMessageHandler>("Wmi");
        await Serve<IPrivateWmiMessageHandler>("Wmi.HP");

        // Each family's handler needs its own pipe client, which is why three are served here.
        var tpm = await _host.SendMessageAsync<ClearAllKeysRequest, ClearAllKeysResponse>(
            new ClearAllKeysRequest(Guid.NewGuid()) { Body = { Index = HandleIndex.Srk } });
        AssertError(tpm.Body, nameof(NotSupportedException));

        var publicWmi = new PublicWmiService(Resolve<IHostLogger>(), new GuidFactory(), _host);
        // The public WMI service turns the error body into a WmiServiceException whose message
        // names the helper-side exception type.
        var error = await Assert.ThrowsAsync<WmiServiceException>(() => publicWmi.IsPasswordSetAsync());
        Assert.Contains(nameof(PlatformNotSupportedException), error.Message);

        var privateWmi = await _host.SendMessageAsync<InvokeWmiMethodRequest, InvokeWmiMethodResponse>(
            new InvokeWmiMethodRequest(Guid.NewGuid()) { Body = { Method = "hpqBIOSInt128", Command = 0x20008, CommandType = 1 } });
        AssertError(privateWmi.Body, nameof(PlatformNotSupportedException));
    }

    /// <summary>
    /// An error body has the return code uint.MaxValue and names the exception thrown in the
    /// helper.
    /// </summary>
    private static void AssertError(BaseResponseBody body, string exceptionType)
    {
        Assert.Equal(uint.MaxValue, body.ReturnCode);
        Assert.Equal(exceptionType, body.ExceptionBody?.ExceptionType);
    }

    /// <summary>
    /// _root is deleted last, after the helper that writes its log file under it has been disposed.
    /// </summary>
    public void Dispose()
    {
        _host.Dispose();
        _clients.ForEach(x => x.Dispose());
        _helper.Dispose();
        Directory.Delete(_root, true);
    }

    /// <summary>
    /// Start does nothing, so no helper process is launched and the tests join the pipes
    /// themselves.
    /// </summary>
    private sealed class NoProcess : IProcessManager
    {
        public void Start()
        {
        }
    }

    /// <summary>
    /// For example, with root C:\t the Host root becomes C:\t\Host, and its logs folder becomes
    /// C:\t\Host\logs.
    /// </summary>
    private sealed class TempDirectoryResolver(string root) : ISdkDirectoryResolver, ISdkDirectories
    {
        // The Symendpoint root (settings, data) is the folder itself; every other root is a folder beneath it.
        public ISdkDirectories ResolveSdkDirectories(SdkRootDirectory rootDirectory) =>
            rootDirectory == SdkRootDirectory.Symendpoint ? this : new TempDirectoryResolver(Path.Join(root, rootDirectory.ToString()));
        /// <summary>
        /// Same "D" form as the settings file name that the constructor writes.
        /// </summary>
        public string GetSdkIdentifierPathFragment(SdkIdentifier sdkIdentifier) => sdkIdentifier.Id.ToString("D");
        public string ResolveDataDirectory(SdkIdentifier sdkIdentifier) => Path.Join(root, "data", GetSdkIdentifierPathFragment(sdkIdentifier));
        public string ConfigDirectory => Path.Join(root, "config");
        public string LogsDirectory => Path.Join(root, "logs");
    }
}
