// Stand-in for MahApps.Metro.SimpleChildWindow.ChildWindow (the library is not served by the package
// registry here). Holds only the members the host uses: a content control hosted inside a window
// (its owner adds it to a container), closed with a result, an optional reason and auto-close.
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace MahApps.Metro.SimpleChildWindow;

public class ChildWindow : ContentControl
{
    private DispatcherTimer? _autoCloseTimer;

    public ChildWindow()
    {
        Loaded += (_, _) => StartAutoClose();
    }

    public string? Title { get; set; }

    /// <summary>Element that should receive focus inside the child window, when set.</summary>
    public UIElement? FocusedElement { get; set; }

    public bool IsAutoCloseEnabled { get; set; }

    /// <summary>Auto-close delay in milliseconds.</summary>
    public long AutoCloseInterval { get; set; }

    /// <summary>Result the child window was closed with.</summary>
    public object? ChildWindowResult { get; private set; }

    /// <summary>Raised once the window has closed and <see cref="ChildWindowResult"/> is set.</summary>
    public event RoutedEventHandler? ClosingFinished;

    public bool Close() => CloseWith(null);

    public bool Close(object? result) => CloseWith(result);

    public bool Close(CloseReason reason) => CloseWith(null);

    public bool Close(CloseReason reason, object? result) => CloseWith(result);

    /// <summary>Closes unless <see cref="OnClosing"/> cancels: hides the control, keeps the result and raises ClosingFinished.
    /// Returns whether it closed.</summary>
    private bool CloseWith(object? result)
    {
        var args = new CancelEventArgs();
        OnClosing(args);
        if (args.Cancel)
        {
            return false;
        }

        _autoCloseTimer?.Stop();
        ChildWindowResult = result;
        Visibility = Visibility.Collapsed;
        ClosingFinished?.Invoke(this, new RoutedEventArgs());
        return true;
    }

    protected virtual void OnClosing(CancelEventArgs e)
    {
    }

    private void StartAutoClose()
    {
        if (!IsAutoCloseEnabled || _autoCloseTimer is not null)
        {
            return;
        }

        _autoCloseTimer = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(AutoCloseInterval) };
        _autoCloseTimer.Tick += (_, _) => Close();
        _autoCloseTimer.Start();
    }
}
