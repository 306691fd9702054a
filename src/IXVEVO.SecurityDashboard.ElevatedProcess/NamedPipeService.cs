/*
 * Connects as a client to eight named pipes served by another process, checks that the process
 * serving each pipe runs from an image with a valid signature from the expected organization, and
 * then gives each pipe to its own injected message handler. ExecuteAsync creates all clients
 * first, validates each one through ValidateNamedPipeClient, then starts every handler's receive
 * loop at once and waits for all of them. This service also ends the whole process: it exits with
 * code 0 once the receive tasks end, or with -1 if connecting, validating or starting a handler
 * throws. The handler fields are set once by the constructor and only read afterwards.
 */
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.IO.Pipes;
using System.Text;

using IXVEVO.Honeycomb.Sdk.Win10.Common;
using IXVEVO.Honeycomb.Sdk.Win10.Logging.Hosts;
using IXVEVO.Honeycomb.Sdk.Win10.Messaging.OutOfProcess;
using IXVEVO.Honeycomb.Sdk.Win10.Services.DigitalSignature;
using IXVEVO.SecurityDashboard.ElevatedProcess.MessageHandlers;
using IXVEVO.SecurityDashboard.ElevatedProcess.MessageHandlers.LogCollection;
using IXVEVO.SecurityDashboard.ElevatedProcess.MessageHandlers.ModuleApi;
using IXVEVO.SecurityDashboard.ElevatedProcess.MessageHandlers.Registry;
using IXVEVO.SecurityDashboard.ElevatedProcess.MessageHandlers.TaskScheduler;
using IXVEVO.SecurityDashboard.ElevatedProcess.MessageHandlers.Tpm;
using IXVEVO.SecurityDashboard.ElevatedProcess.MessageHandlers.Uefi;
using IXVEVO.SecurityDashboard.ElevatedProcess.MessageHandlers.Wmi.HP;
using IXVEVO.SecurityDashboard.ElevatedProcess.MessageHandlers.Wmi;

using Microsoft.Extensions.Hosting;

namespace IXVEVO.SecurityDashboard.ElevatedProcess;

/// <summary>
/// A service hosting the named pipes between Client and Host
/// </summary>
public sealed class NamedPipeService : BackgroundService
{
    private readonly IHostLogger _hostLogger;

    /// <summary>
    /// Each handler below is paired with one pipe in ExecuteAsync, so adding a pipe needs a handler
    /// field, a constructor parameter and an entry in both the validation array and the receive
    /// task array.
    /// </summary>
    private readonly IRegistryMessageHandler _registryMessageHandler;
    private readonly IUefiMessageHandler _uefiMessageHandler;
    private readonly IPrivateWmiMessageHandler _privateWmiMessageHandler;
    private readonly ITpmMessageHandler _tpmMessageHandler;
    private readonly ITaskSchedulerMessageHandler _taskSchedulerMessageHandler;
    private readonly IPublicWmiMessageHandler _publicWmiMessageHandler;

    /// <summary>
    /// Used only by ValidateNamedPipeClient, for both the signature check and the organization
    /// check on the server's image.
    /// </summary>
    private readonly IDigitalSignatureService _digitalSignatureService;
    private readonly IModuleApiMessageHandler _moduleApiMessageHandler;

    private readonly ILogCollectionMessageHandler _logCollectionMessageHandler;

    /// <summary>
    /// Constructs the BackgroundService
    /// </summary>
    /// <param name="hostLogger"></param>
    public NamedPipeService(
        IHostLogger hostLogger,
        IRegistryMessageHandler registryMessageHandler,
        IUefiMessageHandler uefiMessageHandler
, IPrivateWmiMessageHandler privateWmiMessageHandler,
        ITpmMessageHandler tpmMessageHandler,
        ITaskSchedulerMessageHandler taskSchedulerMessageHandler,
        IPublicWmiMessageHandler publicWmiMessageHandler,
        IDigitalSignatureService digitalSignatureService,
        IModuleApiMessageHandler moduleApiMessageHandler,
        ILogCollectionMessageHandler logCollectionMessageHandler)
    {
        _hostLogger = hostLogger;

        _registryMessageHandler = registryMessageHandler;
        _uefiMessageHandler = uefiMessageHandler;
        _privateWmiMessageHandler = privateWmiMessageHandler;
        _tpmMessageHandler = tpmMessageHandler;
        _publicWmiMessageHandler = publicWmiMessageHandler;
        _taskSchedulerMessageHandler = taskSchedulerMessageHandler;

        _digitalSignatureService = digitalSignatureService;
        _moduleApiMessageHandler = moduleApiMessageHandler;

        _logCollectionMessageHandler = logCollectionMessageHandler;
}

    /// <summary>
    /// See <see cref="BackgroundService.StartAsync(CancellationToken)"/> for more information.
    /// </summary>
    /// <param name="cancellationToken">See method argument.</param>
    [SuppressMessage("Style", "VSTHRD200:Use \"Async\" suffix for async methods", Justification = "Required to override method from base class")]
    public override Task StartAsync(CancellationToken cancellationToken)
    {
        _hostLogger.Information("Named Pipe Service Starting");

        return base.StartAsync(cancellationToken);
    }

    /// <summary>
    /// See <see cref="BackgroundService.ExecuteAsync"/> for more information.
    /// </summary>
    /// <param name="stoppingToken">See method argument.</param>
    protected override async Task ExecuteAsync(CancellationToken stoppingToken)
    {
        _hostLogger.Information("Named Pipe Service Executing");

        try
        {
            // Each Create call is awaited in turn, so the pipes connect one after another in this
            // order. A failure on any of them skips the rest and lands in the catch, which exits
            // with code -1. The lambda passed alongside each name connects to that same pipe name.
            var registryInterface = await NamedPipeClient.Create("HP.SecurityDashboard.SystemInterfaces.Registry", static () => NamedPipeClient.Connect("HP.SecurityDashboard.SystemInterfaces.Registry"));

            var uefiInterface = await NamedPipeClient.Create("HP.SecurityDashboard.SystemInterfaces.Uefi", static () => NamedPipeClient.Connect("HP.SecurityDashboard.SystemInterfaces.Uefi"));

            var privateWmiInterface = await NamedPipeClient.Create("HP.SecurityDashboard.SystemInterfaces.Wmi.HP", static () => NamedPipeClient.Connect("HP.SecurityDashboard.SystemInterfaces.Wmi.HP"));
            
            var tpmInterface = await NamedPipeClient.Create("HP.SecurityDashboard.SystemInterfaces.Tpm", static () => NamedPipeClient.Connect("HP.SecurityDashboard.SystemInterfaces.Tpm"));
            
            var taskSchedulerInterface = await NamedPipeClient.Create("HP.SecurityDashboard.SystemInterfaces.TaskScheduler", static () => NamedPipeClient.Connect("HP.SecurityDashboard.SystemInterfaces.TaskScheduler"));
            
            var publicWmiInterface = await NamedPipeClient.Create("HP.SecurityDashboard.SystemInterfaces.Wmi", static () => NamedPipeClient.Connect("HP.SecurityDashboard.SystemInterfaces.Wmi"));

            var startCmdInterface = await NamedPipeClient.Create("HP.SecurityDashboard.ModuleApi.StartCmd", static () => NamedPipeClient.Connect("HP.SecurityDashboard.ModuleApi.StartCmd"));

            var logCollectionInterface = await NamedPipeClient.Create(
                "HP.SecurityDashboard.LogCollection",
                static () => NamedPipeClient.Connect("HP.SecurityDashboard.LogCollection"));

            // Every server is checked before any handler reads from its pipe, so no message from a
            // server that fails the check is handled.
            foreach (var client in new[]
            {
                registryInterface,
                uefiInterface,
                privateWmiInterface,
                tpmInterface,
                taskSchedulerInterface,
                publicWmiInterface,
                startCmdInterface,
                logCollectionInterface
            })
            {
                ValidateNamedPipeClient(client);
            }

            // The receive calls are started without awaiting, so all eight handlers run
            // concurrently. Each handler gets the client that was validated above for its own
            // pipe.
            var registryTask = _registryMessageHandler.ReceiveMessagesAsync(registryInterface);
            var uefiTask = _uefiMessageHandler.ReceiveMessagesAsync(uefiInterface);
            var privateWmiTask = _privateWmiMessageHandler.ReceiveMessagesAsync(privateWmiInterface);
            var tpmTask = _tpmMessageHandler.ReceiveMessagesAsync(tpmInterface);
            var taskSchedulerTask = _taskSchedulerMessageHandler.ReceiveMessagesAsync(taskSchedulerInterface);
            var publicWmiTask = _publicWmiMessageHandler.ReceiveMessagesAsync(publicWmiInterface);
            var startCmdTask = _moduleApiMessageHandler.ReceiveMessagesAsync(startCmdInterface);
            var logCollectionTask = _logCollectionMessageHandler.ReceiveMessagesAsync(logCollectionInterface);

            var receiveTasks = new Task[]
            {
                registryTask,
                uefiTask,
                privateWmiTask,
                tpmTask,
                taskSchedulerTask,
                publicWmiTask,
                startCmdTask,
                logCollectionTask
            };

            // The continuation runs however the receive tasks end, whether completed, faulted or
            // canceled, so the process exits with code 0 once all eight are done. A fault inside a
            // handler therefore does not reach the catch below.
            await Task.WhenAll(receiveTasks)
                .ContinueWith(t =>
                {
                    _hostLogger.Information("Finished receiving messages");
                    Environment.Exit(0);
                });
        }
        catch (Exception e)
        {
            // Reached when creating a client, validating a server or starting a handler throws.
            // Exiting with -1 stops the process instead of leaving it running without working
            // pipes.
            _hostLogger.Error(e, "An error occurred while receiving messages.");
            Environment.Exit(-1);
        }
    }

    /// <summary>
    /// Throws instead of returning a result, so one failing server aborts ExecuteAsync before any
    /// handler starts. The steps run in a fixed order: the pipe's server process id, that process's
    /// full image path, a signature check with revocation checking, then the organization check.
    /// Both checks use the path found in the second step.
    /// </summary>
    private void ValidateNamedPipeClient(NamedPipeClient namedPipeClient)
    {
        //
        // Ensure the server process is our own process and
        // that the binaries are signed by HP.
        //

        if (!NativeMethods.GetNamedPipeServerProcessId(namedPipeClient.Handle.DangerousGetHandle(), out var processId))
        {
            ExceptionHelper.ThrowInvalidOperationException(
                "Unable to get server process id from pipe server.");
        }

        // The capacity is counted in characters. bufferSize goes in as 2000, and on success
        // QueryFullProcessImageName writes back the length of the copied path. A longer path makes
        // the call fail, which leads to the not-found exception below. Flag 0 asks for the Win32
        // path form rather than the native device form.
        const int bufferCapacity = 2000;
        var buffer = new StringBuilder(bufferCapacity);
        var bufferSize = (uint)buffer.Capacity;

        // unchecked keeps the cast from throwing in a checked context when the id exceeds
        // int.MaxValue; the bits are passed through unchanged.
        if (!NativeMethods.QueryFullProcessImageName(
                NativeMethods.OpenProcess(
                    NativeMethods.ProcessAccessFlags.QueryLimitedInformation,
                    false,
                    unchecked((int)processId)),
                0,
                buffer,
                ref bufferSize))
        {
            ExceptionHelper.ThrowFileNotFoundException(
                $"Unable to get path of process with the following Process ID: {processId}");
        }

        _hostLogger.Verbose($"Verifying digital signature for server process: {buffer}");
        var (verificationResult, hresult) = _digitalSignatureService.VerifyPeBinaryDigitalSignature(buffer.ToString(),
            isCatalogSigned: false, revocationCheck: true, noRevocationCheckOnCachedCrlsOrRevocationFields: false);

        if (verificationResult != VerifyPeBinaryDigitalSignatureResult.Success)
        {
            // A missing HRESULT is shown as "unknown"; otherwise it is printed as eight hex
            // digits, so for example 255 becomes 0x000000FF.
            var hresultHexString = hresult is not null
                ? $"0x{hresult:X8}"
                : "unknown";
            ExceptionHelper.ThrowFileNotFoundException(
                $"Server process {buffer} does not have a valid digital signature (result: {verificationResult}; HRESULT: {hresultHexString})");
        }

        _hostLogger.Information($"Server process {buffer} has a valid digital signature");

        _hostLogger.Verbose($"Verifying that server process: {buffer} is signed by an HP Inc. organization");
        // Runs only after the signature check has passed, on the same path string, so both checks
        // refer to the same image file.
        if (_digitalSignatureService.VerifyPeBinaryIsSignedByHpIncOrganization(buffer.ToString()) !=
            VerifyPeBinaryIsSignedByHpIncOrganizationResult.Success)
        {
            ExceptionHelper.ThrowFileNotFoundException(
                $"{buffer} server process does not have HP signed binaries.");
        }

        _hostLogger.Information($"Server process {buffer} has HP Inc. signed binaries");
    }

    /// <summary>
    /// See <see cref="BackgroundService.StopAsync(CancellationToken)"/> for more information.
    /// </summary>
    /// <param name="cancellationToken">See method argument.</param>
    [SuppressMessage("Style", "VSTHRD200:Use \"Async\" suffix for async methods", Justification = "Required to override method from base class")]
    public override Task StopAsync(CancellationToken cancellationToken)
    {
        _hostLogger.Information("Named Pipe Service Stopping");

        return base.StopAsync(cancellationToken);
    }
}
