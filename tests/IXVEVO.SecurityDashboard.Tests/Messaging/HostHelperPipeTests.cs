using Autofac;
using IXVEVO.Honeycomb.Sdk.Win10.Logging;
using IXVEVO.Honeycomb.Sdk.Win10.Logging.Hosts;
using IXVEVO.Honeycomb.Sdk.Win10.Messaging.OutOfProcess;
using IXVEVO.SecurityDashboard.ElevatedProcess.MessageHandlers.Registry;
using IXVEVO.SecurityDashboard.Host.Messaging.LoggingPolicy;
using IXVEVO.SecurityDashboard.Host.Services;
using IXVEVO.SecurityDashboard.Host.Services.Registry;
using IXVEVO.SecurityDashboard.Sdk.Logging;
using IXVEVO.SecurityDashboard.Sdk.Services.Registry;
using IXVEVO.SecurityDashboard.Sdk.Services.Types.Registry;
using IXVEVO.SecurityDashboard.SystemInterfaces.Registry;
using Xunit;

namespace IXVEVO.SecurityDashboard.Tests.Messaging;

[Collection("HostHelperPipes")]
public class HostHelperPipeTests
{
    private static ContainerBuilder WithLogger(ContainerBuilder builder)
    {
        builder.Register(_ => new HostLogger(CustomLoggingPolicies.Create(),
                CustomDestructuringPolicies.Create().With<MessageDestructuringPolicy>().With<TypeDestructuringPolicy>()))
            .As<IHostLogger>().As<ILogger>().SingleInstance();
        return builder;
    }

    // The host's registry service and the helper's registry handler, each in its container as the
    // two programs register them, joined by the real registry pipe. The helper's executable is not
    // beside the tests, so the host's attempt to start it fails and only this client connects.
    [Fact]
    public async Task RegistryRequestCrossesThePipeAndItsErrorComesBack()
    {
        var host = WithLogger(new ContainerBuilder().RegisterHostServiceComponents()).Build();
        var registryService = host.Resolve<IRegistryService>();
        // The manager that serves the pipes is the one asked whether the helper is connected.
        Assert.Same(host.Resolve<ISystemInterfaceManager>(), host.Resolve<IConnection>());
        Assert.False(host.Resolve<IConnection>().IsConnected());

        var helperBuilder = WithLogger(new ContainerBuilder());
        helperBuilder.RegisterType<RegistryWrapper>().As<IRegistry>().SingleInstance();
        helperBuilder.RegisterType<RegistryMessageHandler>().As<IRegistryMessageHandler>().SingleInstance();
        using var helper = helperBuilder.Build();
        var pipeName = SystemInterfaceManager.PipeNames["Registry"];
        var client = await NamedPipeClient.Create(pipeName, () => NamedPipeClient.Connect(pipeName));
        var receiving = helper.Resolve<IRegistryMessageHandler>().ReceiveMessagesAsync(client);

        // There is no registry on this machine: the helper's answer carries that error.
        var read = await Assert.ThrowsAsync<RegistryServiceException>(() => registryService.GetDWordAsync(KeyPath.LocalMachine, "BMS.OEMFingerprint"));
        Assert.Equal(uint.MaxValue, read.ErrorCode);
        Assert.Contains(nameof(PlatformNotSupportedException), read.Message);

        // A path that may only be read is refused for writing before the registry is touched.
        var write = await Assert.ThrowsAsync<RegistryServiceException>(() => registryService.SetDWordAsync(KeyPath.LocalMachine, "Value", 1));
        Assert.Contains(nameof(ArgumentOutOfRangeException), write.Message);

        // Closing the host's end ends the helper's receive loop.
        host.Dispose();
        await receiving.WaitAsync(TimeSpan.FromSeconds(10));
        client.Dispose();
    }

    [Fact]
    public void KeyPathValidationReadsMoreThanItWrites()
    {
        Assert.StartsWith(@"HKEY_LOCAL_MACHINE\", KeyPath.LocalMachine.ToGetString());
        Assert.StartsWith(@"HKEY_LOCAL_MACHINE\", KeyPathValidation.ToGetString(KeyPath.AgentRegistryLocation));
        Assert.StartsWith(@"HKEY_CURRENT_USER\", KeyPathValidation.ToString(UserKeyPath.CurrentUser));

        var configuration = KeyPathValidation.ToSetString(KeyPath.HkeyLocalMachineHpWolfConfiguration);
        Assert.Equal(KeyPathValidation.ToGetString(KeyPath.HkeyLocalMachineHpWolfConfiguration), configuration);

        Assert.Throws<ArgumentOutOfRangeException>(() => KeyPathValidation.ToSetString(KeyPath.LocalMachine));
        Assert.Throws<ArgumentOutOfRangeException>(() => KeyPathValidation.ToSetString(KeyPath.AgentRegistryLocation));
        Assert.Throws<ArgumentOutOfRangeException>(() => KeyPathValidation.ToGetString((KeyPath)99));
    }
}
