using System.Windows;
using Autofac;
using IXVEVO.Honeycomb.Sdk.Win10.Messaging.InProcess;
using IXVEVO.SecurityDashboard.Host.Services.Messages;
using IXVEVO.SecurityDashboard.Host.UI.Views.HostWindow;
using Stylet;

namespace IXVEVO.SecurityDashboard.Host.UI;

/// <summary>
/// Opens the console (RootView) whenever a ShowMainWindowMessage arrives: shows it the first time,
/// and shows, restores and activates the same window after that.
/// </summary>
public sealed class ShowMainWindow(IMessageQueue messageQueue, Stylet.IViewManager viewManager, Sdk.UI.IViewManager sdkViewManager)
    : IStartable, IConsoleWindowState
{
    private readonly WindowManager _windowManager = new(viewManager);
    private MessageQueueSubscriber? _messageQueueSubscriber;

    public void Start()
    {
        _messageQueueSubscriber = new MessageQueueSubscriber(messageQueue)
            .Subscribe<ShowMainWindowMessage>(ShowMainWindowMessage.MessageTypeId, HandleShowMainWindowMessage);
    }

    private void HandleShowMainWindowMessage(ShowMainWindowMessage message)
        => Execute.OnUIThreadSync(() => _windowManager.ShowWindow(sdkViewManager.GetViewModel<RootViewModel>()));
}
