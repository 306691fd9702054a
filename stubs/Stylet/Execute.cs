// Stand-in for Stylet.Execute (Stylet is not served here): design-mode check and running work on the
// UI thread (the current application's dispatcher; inline when there is none or when already on it).
using System.ComponentModel;
using System.Windows;
using System.Windows.Threading;

namespace Stylet;

public static class Execute
{
    public static bool InDesignMode => DesignerProperties.GetIsInDesignMode(new DependencyObject());

    /// <summary>Runs the action now on the UI thread, or queues it there without waiting.</summary>
    public static void OnUIThread(Action action)
    {
        Dispatcher? dispatcher = UIDispatcher;
        if (dispatcher is null || dispatcher.CheckAccess())
        {
            action();
        }
        else
        {
            dispatcher.BeginInvoke(action);
        }
    }

    /// <summary>Runs the action on the UI thread and waits for it to finish.</summary>
    public static void OnUIThreadSync(Action action)
    {
        Dispatcher? dispatcher = UIDispatcher;
        if (dispatcher is null || dispatcher.CheckAccess())
        {
            action();
        }
        else
        {
            dispatcher.Invoke(action);
        }
    }

    /// <summary>Runs the action on the UI thread; the task completes when it has run.</summary>
    public static Task OnUIThreadAsync(Action action)
    {
        Dispatcher? dispatcher = UIDispatcher;
        if (dispatcher is not null && !dispatcher.CheckAccess())
        {
            return dispatcher.InvokeAsync(action).Task;
        }

        try
        {
            action();
            return Task.CompletedTask;
        }
        catch (Exception ex)
        {
            return Task.FromException(ex);
        }
    }

    private static Dispatcher? UIDispatcher => Application.Current?.Dispatcher;
}
