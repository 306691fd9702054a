using System;
using IXVEVO.Honeycomb.Sdk.Win10.Identifiers;
using IXVEVO.Honeycomb.Sdk.Win10.Messaging.InProcess;

namespace IXVEVO.SecurityDashboard.Host.Services.Messages
{
    /// <summary>
    /// Brings up the console window.
    /// </summary>
    public sealed class ShowMainWindowMessage : IMessage
    {
        public static readonly Guid MessageTypeId = Guid.Parse("7C4BFD67-44F3-4FDC-9332-09A71257CA1F");

        public Guid TypeId { get; } = MessageTypeId;
    }

    /// <summary>
    /// The console was opened from the start menu.
    /// </summary>
    public sealed class ConsoleOpenedFromStartMenuMessage : IMessage
    {
        public static readonly Guid MessageTypeId = Guid.Parse("16486CBA-8624-40FB-B5E4-5EA2994A01F8");

        public Guid TypeId { get; } = MessageTypeId;
    }

    /// <summary>
    /// The console was opened from the tray icon.
    /// </summary>
    public sealed class ConsoleOpenedFromTrayMessage : IMessage
    {
        public static readonly Guid MessageTypeId = Guid.Parse("FFFDA5AC-F385-44A3-B8DD-E9FA2C839B76");

        public Guid TypeId { get; } = MessageTypeId;
    }

    /// <summary>
    /// Shows the home page.
    /// </summary>
    public sealed class HomeMessage : IMessage
    {
        public static readonly Guid MessageTypeId = Guid.Parse("37B2587A-E7E0-41B7-BA5E-34F343DA2C34");

        public Guid TypeId { get; } = MessageTypeId;
    }

    /// <summary>
    /// Shows the alerts page.
    /// </summary>
    public sealed class AlertsMessage : IMessage
    {
        public static readonly Guid MessageTypeId = Guid.Parse("85FAB37A-C670-4944-8A21-22EC81D5242F");

        public Guid TypeId { get; } = MessageTypeId;
    }

    /// <summary>
    /// Shows the settings page.
    /// </summary>
    public sealed class SettingsMessage : IMessage
    {
        public static readonly Guid MessageTypeId = Guid.Parse("3C8238B2-2B06-49A2-AED4-126B7BE68C88");

        public Guid TypeId { get; } = MessageTypeId;
    }

    /// <summary>
    /// Shows the help.
    /// </summary>
    public sealed class HelpMessage : IMessage
    {
        public static readonly Guid MessageTypeId = Guid.Parse("205C9C8B-2C64-485C-AB19-6C597AEA0881");

        public Guid TypeId { get; } = MessageTypeId;
    }

    /// <summary>
    /// Shows the about page.
    /// </summary>
    public sealed class AboutMessage : IMessage
    {
        public static readonly Guid MessageTypeId = Guid.Parse("13A07805-6BDF-4CD4-9E8A-09E6D1450AC9");

        public Guid TypeId { get; } = MessageTypeId;
    }

    /// <summary>
    /// The application's overall health has changed.
    /// </summary>
    public sealed class AppHealthMessage : IMessage
    {
        public static readonly Guid MessageTypeId = Guid.Parse("A20F28A5-3310-4704-AB8B-86F6F341BC34");

        public Guid TypeId { get; } = MessageTypeId;
    }

    /// <summary>
    /// The user has viewed the alerts.
    /// </summary>
    public sealed class AlertsViewedMessage : IMessage
    {
        public static readonly Guid MessageTypeId = Guid.Parse("E17D2BD9-FA2C-4268-B13F-AF0F3DCFB3AF");

        public Guid TypeId { get; } = MessageTypeId;
    }

    /// <summary>
    /// Selects a settings tab.
    /// </summary>
    public sealed class SettingsTabMessage : IMessage
    {
        public static readonly Guid MessageTypeId = Guid.Parse("86444985-9B44-451D-B7A3-47D6E985E588");

        public SettingsTabMessage(Guid tabId)
        {
            TabId = tabId;
        }

        public Guid TypeId { get; } = MessageTypeId;

        public Guid TabId { get; }
    }

    /// <summary>
    /// Opens a module's configuration.
    /// </summary>
    public sealed class ConfigureModuleMessage : IMessage
    {
        public static readonly Guid MessageTypeId = Guid.Parse("26100094-FDF3-4AFB-BD99-81AA0AAFF202");

        public ConfigureModuleMessage(SdkIdentifier sdkIdentifier)
        {
            SdkIdentifier = sdkIdentifier;
        }

        public Guid TypeId { get; } = MessageTypeId;

        public SdkIdentifier SdkIdentifier { get; }
    }
}
